/// <summary>
/// Shows the outcome of an arena battle. On entry it reads the "DataStore_Battle" store and builds
/// the "PVPResult" screen. It sets a victory or defeat title from "battle.winner", fills four point
/// labels from the "thirdResult" entries and sets the localized captions. It then installs a
/// sidebar menu and background: OK pops this state, and party pushes the arena party editor. When
/// that editor returns, OnContinued installs the same menu and background again. Leaving restores
/// the saved background music, pops screens and disables the menu state.
/// </summary>
internal class GameStatePVPResult : global::FC.State.GameState
{
	public const string StateName = "PVPResult";
	public override string id
	{
		get
		{
			return StateName;
		}
	}

	public override void Initialize()
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	protected override void OnContinued(string prevID)
	{
		SetMenuAndBackground();
	}

	protected override void OnEnter(object data)
	{
		FC.DS.DataStore dataStore = FC.State.GameState.GetDataStore("DataStore_Battle");
		FC.UI.UIScreen uIScreen = CreateScreen("PVPResult");
		FC.UI.UILabel resultLabel = uIScreen.GetUINode("ResultLable") as FC.UI.UILabel;
		// Only 1 sets victory and only 2 sets defeat; any other value leaves the title label as
		// the screen prefab has it.
		int winner = dataStore.GetValue<int>("battle.winner");
		if (winner == 1)
		{
			resultLabel.SetData(global::StringUtil.GetString("pvp.result.title.victory"));
		}
		else if (winner == 2)
		{
			resultLabel.SetData(global::StringUtil.GetString("pvp.result.title.defeat"));
		}
		FC.UI.UILabel resultValue = uIScreen.GetUINode("ResultValue") as FC.UI.UILabel;
		// Entries 0 to 3 of "thirdResult" are read by index and shown as strings, so their order
		// in the battle data decides which label gets which value.
		resultValue.SetData(dataStore.GetValue<string>("thirdResult[0].point"));
		FC.UI.UILabel dominationValue = uIScreen.GetUINode("DominationValue") as FC.UI.UILabel;
		dominationValue.SetData(dataStore.GetValue<string>("thirdResult[1].point"));
		FC.UI.UILabel streakBonusValue = uIScreen.GetUINode("StreakBounsValue") as FC.UI.UILabel;
		streakBonusValue.SetData(dataStore.GetValue<string>("thirdResult[2].point"));
		FC.UI.UILabel totalPointsValue = uIScreen.GetUINode("TotalPointsValue") as FC.UI.UILabel;
		totalPointsValue.SetData(dataStore.GetValue<string>("thirdResult[3].point"));
		FC.UI.UILabel survivalDesc = uIScreen.GetUINode("SurvivalDesc") as FC.UI.UILabel;
		survivalDesc.SetData(global::StringUtil.GetString("pvp.result.desc.survive"));
		FC.UI.UILabel streakDesc = uIScreen.GetUINode("StreakDesc") as FC.UI.UILabel;
		streakDesc.SetData(global::StringUtil.GetString("pvp.result.desc.streak"));
		FC.UI.UILabel totalPoints = uIScreen.GetUINode("TotalPoints") as FC.UI.UILabel;
		totalPoints.SetData(global::StringUtil.GetString("pvp.result.TotalPoints"));
		FC.UI.UILabel survivalLabel = uIScreen.GetUINode("SurvivalLable") as FC.UI.UILabel;
		survivalLabel.SetData(global::StringUtil.GetString("pvp.result.DominationBonus"));
		FC.UI.UILabel streakBonusLabel = uIScreen.GetUINode("streakBonusLabel") as FC.UI.UILabel;
		streakBonusLabel.SetData(global::StringUtil.GetString("pvp.result.CumulativePoints"));
		FC.UI.UILabel arenaResultTitle = uIScreen.GetUINode("title_ArenaResult") as FC.UI.UILabel;
		arenaResultTitle.SetData(global::StringUtil.GetString("pvp.result.BattleResults"));
		// The menu and background are set before the screen is pushed; OnContinued calls the same
		// helper because the state that was on top may have replaced them.
		SetMenuAndBackground();
		PushScreen(uIScreen);
	}

	protected override void OnLeave()
	{
		// Plays back the music that the Versus state saved on entry, so the pre-battle track
		// returns once the result is dismissed.
		global::SoundHelper.PlaySavedBG();
		PopScreen(10);
		// Turns off the menu that SetMenuAndBackground activated so its OK and party items do not
		// outlive this state.
		global::FC.State.GameState.DisableState("menu");
	}

	private void SetMenuAndBackground()
	{
		GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
		menuData.AddMenuItem("party", "sidebar.chrome.party", null, OnClickParty);
		menuData.AddMenuItem("ok", "sidebar.common.ok", null, OnClickOK);
		global::FC.State.GameState.ActiveState("menu", menuData);
		global::FC.State.GameState.ActiveState("Background", "Art/Common/background/common_bg");
	}

	public override bool OnNetEvent(string id, Newtonsoft.Json.Linq.JToken data)
	{
		switch (id)
		{
		case "":
			return true;
		}
		return false;
	}

	private void OnClickCloseBtn(UnityEngine.GameObject obj)
	{
		PopState();
	}

	private void OnClickParty(GameStateMenu.MenuDataItem item)
	{
		// Opens the party editor in arena mode; when it is popped, this state resumes through
		// OnContinued.
		global::FC.State.GameState.PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.ARENA));
	}

	private void OnClickOK(GameStateMenu.MenuDataItem item)
	{
		PopState();
	}
}
