/// <summary>
/// Shows the arena result screen: the winner title, the four point rows read from the battle data
/// store, and a menu with party and OK.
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
		FC.UI.UILabel uILabel = uIScreen.GetUINode("ResultLable") as FC.UI.UILabel;
		// Only 1 and 2 set the title; any other winner value leaves the label as the screen prefab
		// has it.
		int value = dataStore.GetValue<int>("battle.winner");
		if (value == 1)
		{
			string value2 = global::StringUtil.GetString("pvp.result.title.victory");
			uILabel.SetData(value2);
		}
		else if (value == 2)
		{
			string value3 = global::StringUtil.GetString("pvp.result.title.defeat");
			uILabel.SetData(value3);
		}
		FC.UI.UILabel uILabel2 = (uIScreen.GetUINode("ResultValue") as FC.UI.UILabel);
		// The rows are taken by position: thirdResult[0] to [3] go to result, domination, streak
		// bonus and total. Reordering the server list moves values between labels.
		string value4 = dataStore.GetValue<string>("thirdResult[0].point");
		uILabel2.SetData(value4);
		FC.UI.UILabel uILabel3 = (uIScreen.GetUINode("DominationValue") as FC.UI.UILabel);
		string value5 = dataStore.GetValue<string>("thirdResult[1].point");
		uILabel3.SetData(value5);
		FC.UI.UILabel uILabel4 = (uIScreen.GetUINode("StreakBounsValue") as FC.UI.UILabel);
		string value6 = dataStore.GetValue<string>("thirdResult[2].point");
		uILabel4.SetData(value6);
		FC.UI.UILabel uILabel5 = (uIScreen.GetUINode("TotalPointsValue") as FC.UI.UILabel);
		string value7 = dataStore.GetValue<string>("thirdResult[3].point");
		uILabel5.SetData(value7);
		FC.UI.UILabel uILabel6 = (uIScreen.GetUINode("SurvivalDesc") as FC.UI.UILabel);
		string value8 = global::StringUtil.GetString("pvp.result.desc.survive");
		uILabel6.SetData(value8);
		FC.UI.UILabel uILabel7 = (uIScreen.GetUINode("StreakDesc") as FC.UI.UILabel);
		string value9 = global::StringUtil.GetString("pvp.result.desc.streak");
		uILabel7.SetData(value9);
		FC.UI.UILabel uILabel8 = (uIScreen.GetUINode("TotalPoints") as FC.UI.UILabel);
		string value10 = global::StringUtil.GetString("pvp.result.TotalPoints");
		uILabel8.SetData(value10);
		FC.UI.UILabel uILabel9 = (uIScreen.GetUINode("SurvivalLable") as FC.UI.UILabel);
		string value11 = global::StringUtil.GetString("pvp.result.DominationBonus");
		uILabel9.SetData(value11);
		FC.UI.UILabel uILabel10 = (uIScreen.GetUINode("streakBonusLabel") as FC.UI.UILabel);
		string value12 = global::StringUtil.GetString("pvp.result.CumulativePoints");
		uILabel10.SetData(value12);
		FC.UI.UILabel uILabel11 = (uIScreen.GetUINode("title_ArenaResult") as FC.UI.UILabel);
		string value13 = global::StringUtil.GetString("pvp.result.BattleResults");
		uILabel11.SetData(value13);
		// The menu and background go up before the screen is pushed. OnContinued repeats this,
		// because a pushed state such as MainParty can replace the menu.
		SetMenuAndBackground();
		PushScreen(uIScreen);
	}

	protected override void OnLeave()
	{
		global::SoundHelper.PlaySavedBG();
		// The state disables the shared menu state on leave; the menu was activated in
		// SetMenuAndBackground.
		PopScreen(10);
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
		// The only case is the empty id, so every real net event returns false and is not consumed
		// here.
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
		global::FC.State.GameState.PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.ARENA));
	}

	private void OnClickOK(GameStateMenu.MenuDataItem item)
	{
		PopState();
	}
}
