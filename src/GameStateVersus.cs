/*
 * Shows the pre-battle versus screen and then launches the matching battle. A static starter (PVE,
 * PVP, guild member, city rival or guild summon boss) sends a "getVSInfo" request and records the
 * scene, music, message name and opponent ids in static fields. When the reply arrives, OnNetEvent
 * pushes this state, through a download state if the scene is not packed, or just refreshes the
 * screen if the state is already stacked. OnEnter stores the reply in "DataStoreVersus", loads the
 * battle scene and fills the UI; the stat stones exist only once the scene starts, so UpdateInfo
 * runs again then. The battle menu item checks boss costs and calls the GameStateBattle starter
 * that matches the enemy key in the stored data.
 */
using FC.State;

public class GameStateVersus : global::FC.State.GameState
{
	public const string StateName = "Versus";

	/// <summary>
	/// Static so the starters, which run before any instance exists, can choose the scene that
	/// OnNetEvent checks and OnEnter loads.
	/// </summary>
	public static string battleSceneName = "Battle_darkforest";

	private static string battleMsgName = string.Empty;

	private static string battleMusic = "MUS/Battle/Main";

	public const string DataStoreVersus = "DataStoreVersus";

	public const string CorutineTag = "versus";

	private BattleVersusController vc_;

	private global::FC.UI.UIAnimation anim_;

	/// <summary>
	/// Opponent and arena ids are kept between the request and OnEnterBattle, which passes them to
	/// GameStateBattle instead of reading them from the reply.
	/// </summary>
	private static string opponentPlayerID_;

	private static string bigArenaID_;

	private static string childArenaID_;

	private static string cityPlayerID_;

	private static string cityEventId;

	/// <summary>
	/// Chooses the party type that the party button opens: arena when true, quest otherwise.
	/// </summary>
	private static bool isArena;

	/// <summary>
	/// Kept so that returning from the party editor can resend the same request and show stats for
	/// the edited deck; cleared in OnLeave.
	/// </summary>
	private static global::FC.Net.Request lastRequest;

	/// <summary>
	/// The panel nodes below stay null until OnSceneStart creates the stones, which is why
	/// UpdateInfo null-checks each one.
	/// </summary>
	private global::FC.UI.UINode selfName;

	private global::FC.UI.UINode selfHPNum;

	private global::FC.UI.UINode selfATK;

	private global::FC.UI.UINode selfRank;

	private global::FC.UI.UINode selfLevel;

	private global::FC.UI.UINode enemyName;

	private global::FC.UI.UINode enemyHPNum;

	private global::FC.UI.UINode enemyATK;

	private global::FC.UI.UINode enemyRank;

	private global::FC.UI.UINode enemyLevel;

	private global::FC.UI.UINode countdownPanel;

	private global::FC.UI.UINode countdownTime;

	private global::FC.UI.UINode selfFigure;

	private global::FC.UI.UINode enemyFigure;

	/// <summary>
	/// Three combo slots per side, filled in OnEnter from ids ID_SelfCombo1 to 3 and ID_EnemyCombo1
	/// to 3.
	/// </summary>
	private global::System.Collections.Generic.List<global::FC.UI.UINode> selfCombos = new global::System.Collections.Generic.List<global::FC.UI.UINode>();

	private global::System.Collections.Generic.List<global::FC.UI.UINode> enemyCombos = new global::System.Collections.Generic.List<global::FC.UI.UINode>();

	public override string id
	{
		get
		{
			return StateName;
		}
	}

	public override void Initialize()
	{
		// UpdateInfo writes each reply to the root of this store (empty path), and the battle and
		// cost checks read it back from there.
		CreateDataStoreJson("DataStoreVersus");
	}

	/// <summary>
	/// In offline FTE mode no request is sent: the method only emits FTE messages and sets the
	/// scene. Otherwise the request carries battleId. Level, guild summon and guild quest bosses
	/// use "Battle_plain", and every other scene type uses "Battle_darkforest".
	/// </summary>
	public static void BattleVersusPVE(int battleID, BattleSceneType sceneType = BattleSceneType.CommonBossScene, string battleMsg = "bossBattle")
	{
		if (global::GameStateFTE.IsOfflineFte)
		{
			global::GameStateFTE.EmitFTEMsgs(1, 105);
			battleSceneName = "Battle_darkforest";
		}
		else
		{
			global::FTEMessageRecord.SetFTEStep(1, 105);
			global::FC.Net.Request request = global::FC.State.GameState.GetRequest("getVSInfo");
			request.AddData("battleId", battleID);
			global::FC.State.GameState.SendRequest(request);
			lastRequest = request;
			battleMsgName = battleMsg;
			switch (sceneType)
			{
			case BattleSceneType.LevelBossScene:
			case BattleSceneType.GuildSummonBossScene:
			case BattleSceneType.GuildQuestBossScene:
				battleSceneName = "Battle_plain";
				break;
			case BattleSceneType.CommonBossScene:
				battleSceneName = "Battle_darkforest";
				break;
			default:
				battleSceneName = "Battle_darkforest";
				break;
			}
		}
		// Set on both paths so that a flag left over from an earlier PVP start does not make the
		// party button open the arena deck.
		isArena = false;
		battleMusic = "MUS/Battle/Main";
	}

	/// <summary>
	/// The request carries the opponent and both arena ids, and the same ids are kept for
	/// BattlePVP. The scene is always "Battle_ruins".
	/// </summary>
	public static void BattleVersusPVP(string opponentPlayerID, string bigArenaID, string childArenaID)
	{
		global::FC.Net.Request request = global::FC.State.GameState.GetRequest("getVSInfo");
		request.AddData("player", opponentPlayerID);
		request.AddData("bigArena", bigArenaID);
		request.AddData("childArena", childArenaID);
		global::FC.State.GameState.SendRequest(request);
		lastRequest = request;
		opponentPlayerID_ = opponentPlayerID;
		bigArenaID_ = bigArenaID;
		childArenaID_ = childArenaID;
		isArena = true;
		battleMusic = "MUS/Battle/Main";
		battleSceneName = "Battle_ruins";
	}

	/// <summary>
	/// Leaves battleSceneName untouched, so the scene chosen by the previous starter, or the
	/// initial "Battle_darkforest", is loaded.
	/// </summary>
	public static void BattleVersusGuildMember(string opponentPlayerID)
	{
		global::FC.Net.Request request = global::FC.State.GameState.GetRequest("getVSInfo");
		request.AddData("guildPlayer", opponentPlayerID);
		global::FC.State.GameState.SendRequest(request);
		lastRequest = request;
		opponentPlayerID_ = opponentPlayerID;
		isArena = false;
		battleMusic = "MUS/Battle/Main";
	}

	/// <summary>
	/// Stores the opponent and event id for BattleCityEventGuildMember. Like the guild member
	/// starter, it does not change the scene.
	/// </summary>
	public static void BattleVersusCityEventGuildRivalPVP(string opponentPlayerID, string eventId)
	{
		global::FC.Net.Request request = global::FC.State.GameState.GetRequest("getVSInfo");
		request.AddData("cityPlayer", opponentPlayerID);
		global::FC.State.GameState.SendRequest(request);
		lastRequest = request;
		cityPlayerID_ = opponentPlayerID;
		cityEventId = eventId;
		isArena = false;
		battleMusic = "MUS/Battle/Main";
	}

	/// <summary>
	/// Guild summon bosses use the plain scene, the raid boss track and the "guildBossBattle"
	/// message name.
	/// </summary>
	public static void BattleGuildSummonBoss(int guildBattleId, int guildId, string month)
	{
		global::FC.Net.Request request = global::FC.State.GameState.GetRequest("getVSInfo");
		request.AddData("guildBattleId", guildBattleId);
		request.AddData("guildId", guildId);
		request.AddData("month", month);
		global::FC.State.GameState.SendRequest(request);
		lastRequest = request;
		battleMsgName = "guildBossBattle";
		battleSceneName = "Battle_plain";
		isArena = false;
		battleMusic = "MUS/RaidBoss";
	}

	protected override void OnEnter(object data)
	{
		// The track playing now is saved so that OnPaused and OnClickRetreat can restore it.
		global::SoundHelper.SaveCurrentBG();
		global::SoundHelper.PlayBG(battleMusic);
		// The scene loads asynchronously, so the stone panels are still null here and the
		// UpdateInfo call below fills only figures and combos.
		global::FC.Coroutines.Run(LoadScene(battleSceneName, OnSceneStart));
		global::FC.UI.UIScreen uIScreen = CreateScreen(CorutineTag);
		PushScreen(uIScreen);
		countdownPanel = uIScreen.GetUINode("ID_CountDown");
		countdownTime = uIScreen.GetUINode("ID_Time");
		selfFigure = uIScreen.GetUINode("ID_SelfFigure");
		enemyFigure = uIScreen.GetUINode("ID_EnemyFigure");
		// Clearing first keeps each list at exactly three slots no matter how often the state is
		// entered.
		selfCombos.Clear();
		enemyCombos.Clear();
		for (int i = 1; i <= 3; i++)
		{
			selfCombos.Add(uIScreen.GetUINode("ID_SelfCombo" + i));
			enemyCombos.Add(uIScreen.GetUINode("ID_EnemyCombo" + i));
		}
		// data is the getVSInfo reply handed over by PushState; UpdateInfo saves it as the store
		// root.
		UpdateInfo(data as Newtonsoft.Json.Linq.JObject);
		SetMenuAndBackground();
		global::FC.Coroutines.Run(PlaySoundEffect());
	}

	/// <summary>
	/// Timed to the intro: fly-in at once, team combo 0.45 s later, then the VS icon about 0.75 s
	/// after that, roughly 1.2 s in all.
	/// </summary>
	private global::System.Collections.IEnumerator PlaySoundEffect()
	{
		global::SoundHelper.PlaySFX("SFX/Battle/Piece/FlyIn");
		yield return new UnityEngine.WaitForSeconds(0.45f);
		global::SoundHelper.PlaySFX("SFX/Battle/TeamCombo");
		yield return new UnityEngine.WaitForSeconds(0.75000006f);
		global::SoundHelper.PlaySFX("SFX/Battle/VS/Icon");
	}

	/// <summary>
	/// When called with null (from OnSceneStart), it re-reads the stored root. When called with a
	/// reply, it first replaces the root so that the data links below resolve against the new
	/// values.
	/// </summary>
	private void UpdateInfo(Newtonsoft.Json.Linq.JObject oData = null)
	{
		if (oData == null)
		{
			oData = (global::FC.State.GameState.GetDataStore("DataStoreVersus").GetValue(string.Empty) as Newtonsoft.Json.Linq.JObject);
		}
		else
		{
			global::FC.State.GameState.GetDataStore("DataStoreVersus").SetValue(string.Empty, oData);
		}
		if (oData.Property("self") != null)
		{
			UIDataLinkFigure.LinkScale(selfFigure, "DataStoreVersus", "self.hero");
			Newtonsoft.Json.Linq.JObject self = oData["self"] as Newtonsoft.Json.Linq.JObject;
			Newtonsoft.Json.Linq.JObject selfHero = oData.SelectToken("self.hero") as Newtonsoft.Json.Linq.JObject;
			if (selfName != null)
			{
				selfName.SetData(global::PlayerInfoUtil.name);
			}
			if (selfHPNum != null)
			{
				selfHPNum.SetData(selfHero.Value<int>("HP"));
			}
			if (selfATK != null)
			{
				selfATK.SetData(selfHero.Value<int>("ATK"));
			}
			if (selfLevel != null)
			{
				selfLevel.SetData(selfHero.Value<int>("level"));
			}
			if (selfRank != null)
			{
				(selfRank as global::FC.UI.UIReference).refObject.SetData(self.Value<string>("deckRank").ToLower());
			}
			// All slots are zeroed first so slots beyond the combos count show empty; entry j
			// links to slot j, so at most three entries fit.
			for (int i = 0; i < selfCombos.Count; i++)
			{
				selfCombos[i].SetData(0);
			}
			if (self.Property("combos") != null)
			{
				Newtonsoft.Json.Linq.JArray jArray = self["combos"] as Newtonsoft.Json.Linq.JArray;
				for (int j = 0; j < jArray.Count; j++)
				{
					UIDataLinkBattleComboList.Link<ComboItemDatalink>(selfCombos[j], "DataStoreVersus", "self.combos[" + j + "]");
				}
			}
		}
		// Only the first of player, guildPlayer, normalBoss, npcBoss or guildBoss found is shown.
		// cityPlayer is checked separately, so if it appears with one of those, its values are
		// written last.
		if (oData.Property("player") != null)
		{
			UpdateEnemyInfo("player", oData);
		}
		else if (oData.Property("guildPlayer") != null)
		{
			UpdateEnemyInfo("guildPlayer", oData);
		}
		else if (oData.Property("normalBoss") != null)
		{
			UpdateEnemyInfo("normalBoss", oData);
		}
		else if (oData.Property("npcBoss") != null)
		{
			UpdateEnemyInfo("npcBoss", oData);
		}
		else if (oData.Property("guildBoss") != null)
		{
			UpdateEnemyInfo("guildBoss", oData);
		}
		if (oData.Property("cityPlayer") != null)
		{
			UpdateEnemyInfo("cityPlayer", oData);
		}
	}

	/// <summary>
	/// Binds the enemy figure to "&lt;enemyType&gt;.hero" and fills the panel. normalBoss and
	/// guildBoss take the boss branches (localized boss name, hidden rank, level from the enemy
	/// object, countdown); npcBoss and players take the default branches.
	/// </summary>
	private void UpdateEnemyInfo(string enemyType, Newtonsoft.Json.Linq.JObject oData)
	{
		if (!(oData.Property(enemyType) != null))
		{
			return;
		}
		UIDataLinkFigure.LinkScale(enemyFigure, "DataStoreVersus", enemyType + ".hero");
		Newtonsoft.Json.Linq.JObject enemy = oData[enemyType] as Newtonsoft.Json.Linq.JObject;
		Newtonsoft.Json.Linq.JObject enemyHero = oData.SelectToken(enemyType + ".hero") as Newtonsoft.Json.Linq.JObject;
		if (enemyName != null)
		{
			switch (enemyType)
			{
			case "normalBoss":
			case "guildBoss":
			{
				enemyName.SetData(global::StringUtil.GetString("boss.name." + enemy["bossId"]));
				break;
			}
			default:
				// Uses the enemy's own name when present, otherwise the localized card name built
				// from the hero id, e.g. "card.name." followed by that id.
				if (enemy["name"] != null)
				{
					enemyName.SetData(enemy["name"]);
					break;
				}
				{
					enemyName.SetData(global::StringUtil.GetString("card.name." + enemyHero["id"]));
					break;
				}
			}
		}
		if (enemyHPNum != null)
		{
			enemyHPNum.SetData(enemyHero.Value<int>("HP"));
		}
		if (enemyATK != null)
		{
			enemyATK.SetData(enemyHero.Value<int>("ATK"));
		}
		if (enemyRank != null)
		{
			switch (enemyType)
			{
			case "normalBoss":
			case "guildBoss":
				enemyRank.gameObject.SetActive(false);
				break;
			default:
				(enemyRank as global::FC.UI.UIReference).refObject.SetData(enemy.Value<string>("deckRank").ToLower());
				break;
			}
		}
		if (enemyLevel != null)
		{
			switch (enemyType)
			{
			case "normalBoss":
			case "guildBoss":
				enemyLevel.SetData(enemy["level"]);
				break;
			default:
				enemyLevel.SetData(enemyHero.Value<int>("level"));
				break;
			}
		}
		if (countdownPanel != null)
		{
			switch (enemyType)
			{
			case "normalBoss":
			case "guildBoss":
			{
				// The countdown panel is shown only while downCountInt is above zero, but the
				// downCount text is set either way.
				countdownPanel.gameObject.SetActive(enemy.Value<int>("downCountInt") > 0);
				countdownTime.SetData(enemy["downCount"]);
				break;
			}
			default:
				countdownPanel.gameObject.SetActive(false);
				break;
			}
		}
		// Combo slots are zeroed and relinked in the same way as the self side, with paths such as
		// "guildBoss.combos[0]".
		for (int i = 0; i < enemyCombos.Count; i++)
		{
			enemyCombos[i].SetData(0);
		}
		if (!(enemy.Property("combos") != null))
		{
			return;
		}
		Newtonsoft.Json.Linq.JArray jArray = enemy["combos"] as Newtonsoft.Json.Linq.JArray;
		for (int j = 0; j < jArray.Count; j++)
		{
			UIDataLinkBattleComboList.Link<ComboItemDatalink>(enemyCombos[j], "DataStoreVersus", enemyType + ".combos[" + j + "]");
		}
	}

	protected override void OnLeave()
	{
		// The scene name is static, so a starter called while this state is active changes which
		// scene is unloaded here.
		UnloadScene(battleSceneName);
		PopScreen(10);
		lastRequest = null;
		// Stops coroutines tagged "versus", which cancels a PlayBattleAnim started by the battle
		// button; the intro sound coroutine runs untagged.
		global::FC.Coroutines.Stop("versus");
	}

	protected override void OnPaused()
	{
		// Pausing restores the music saved on entry; OnContinued switches back to the battle
		// track.
		global::SoundHelper.PlaySavedBG();
	}

	protected override void OnContinued(string prevID)
	{
		global::SoundHelper.PlayBG(battleMusic);
		SetMenuAndBackground();
		// After the party editor closes, the last request is resent. Its reply arrives while
		// Versus is still stacked, so OnNetEvent routes it to UpdateInfo and the edited deck is
		// shown.
		if (prevID == "MainParty" && lastRequest != null)
		{
			global::FC.State.GameState.SendRequest(lastRequest);
		}
		global::FC.Coroutines.Run(PlaySoundEffect());
		global::FC.Coroutines.SetTimeout(PlayStoneSFX, 350);
	}

	private void SetMenuAndBackground()
	{
		GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
		menuData.AddMenuItem("battle", "sidebar.boss.battle", "battleScreen", OnClickBattle);
		menuData.AddMenuItem("party", "sidebar.chrome.party", null, OnClickParty);
		menuData.AddMenuItem("retreat", "sidebar.boss.retreat", "retreatScreen", OnClickRetreat);
		global::FC.State.GameState.ActiveState("menu", menuData);
		// Unlike the result screen, this state switches the shared background off while the battle
		// scene is shown.
		global::FC.State.GameState.DisableState("Background");
	}

	private void OnClickRetreat(GameStateMenu.MenuDataItem item)
	{
		global::SoundHelper.PlaySavedBG();
		PopState();
	}

	private void OnClickParty(GameStateMenu.MenuDataItem item)
	{
		if (isArena)
		{
			global::FC.State.GameState.PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.ARENA));
		}
		else
		{
			global::FC.State.GameState.PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.QUEST));
		}
	}

	/// <summary>
	/// Player opponents (player, guildPlayer, cityPlayer) start at once without a cost check.
	/// Bosses start only if CheckBP passes, and stored data with none of these keys does nothing.
	/// </summary>
	public void OnClickBattle(GameStateMenu.MenuDataItem menu)
	{
		Newtonsoft.Json.Linq.JObject jObject = global::FC.State.GameState.GetDataStore("DataStoreVersus").GetValue(string.Empty) as Newtonsoft.Json.Linq.JObject;
		if (jObject.Property("player") != null || jObject.Property("guildPlayer") != null || jObject.Property("cityPlayer") != null)
		{
			global::SoundHelper.StopAMB();
			global::FC.Coroutines.Run(PlayBattleAnim(), "versus");
			return;
		}
		if (!(jObject.Property("normalBoss") != null) && !(jObject.Property("npcBoss") != null) && !(jObject.Property("guildBoss") != null))
		{
			return;
		}
		if (CheckBP())
		{
			global::FC.Coroutines.Run(PlayBattleAnim(), "versus");
			return;
		}
		// If the deck cost exceeds the player's BP capacity, the player only gets a tip dialog and
		// no battle starts.
		if (global::PlayerInfoUtil.maxBP < global::PlayerInfoUtil.totalCost)
		{
			string text = global::StringUtil.GetString("deck.saveTip.exceed");
			ConfirmDialogeData data = new ConfirmDialogeData(text, "Tip", ConfirmDialogeData.ButtonFlag.OK, delegate
			{
			});
			global::FC.State.GameState.PushState("confirmDialoge", data);
			return;
		}
		// Otherwise a prompt to use an item is shown, and the battle starts only when the player
		// confirms with yes.
		UseItemConfirmingData initData = new UseItemConfirmingData(1, string.Empty, 1, true, delegate(bool yes)
		{
			if (yes)
			{
				global::FC.Coroutines.Run(PlayBattleAnim(), "versus");
			}
		});
		global::FC.State.GameState.PushState("UserItemPrompt", initData);
	}

	/// <summary>
	/// With a positive costLimit, current BP must cover the smaller of the limit and the deck cost:
	/// for limit 30, cost 50 and BP 35, 35 &gt;= 30 passes. With no limit, a guild boss wave index
	/// above 1 passes without a BP check; otherwise BP must cover the full deck cost.
	/// </summary>
	private bool CheckBP()
	{
		Newtonsoft.Json.Linq.JObject jObject = global::FC.State.GameState.GetDataStore("DataStoreVersus").GetValue(string.Empty) as Newtonsoft.Json.Linq.JObject;
		int costLimit = jObject.Value<int>("costLimit");
		if (costLimit > 0)
		{
			return global::PlayerInfoUtil.curRealTimeBP >= global::UnityEngine.Mathf.Min(costLimit, global::PlayerInfoUtil.totalCost);
		}
		int waveIndex = global::FC.Util.ParseInt(jObject.SelectToken("guildBoss.waveIndex"));
		if (waveIndex > 1)
		{
			return true;
		}
		return global::PlayerInfoUtil.curRealTimeBP >= global::PlayerInfoUtil.totalCost;
	}

	/// <summary>
	/// Keys are checked in the order normalBoss, npcBoss, player, guildPlayer, guildBoss,
	/// cityPlayer, and the first one present wins. Boss battles take battleId from the stored
	/// reply, while player battles use the ids saved by the starters.
	/// </summary>
	private void OnEnterBattle()
	{
		Newtonsoft.Json.Linq.JObject jObject = global::FC.State.GameState.GetDataStore("DataStoreVersus").GetValue(string.Empty) as Newtonsoft.Json.Linq.JObject;
		if (jObject.Property("normalBoss") != null)
		{
			Newtonsoft.Json.Linq.JObject normalBoss = jObject["normalBoss"] as Newtonsoft.Json.Linq.JObject;
			GameStateBattle.BattlePVE(global::FC.Util.ParseInt(normalBoss["battleId"]), battleMsgName);
		}
		else if (jObject.Property("npcBoss") != null)
		{
			Newtonsoft.Json.Linq.JObject npcBoss = jObject["npcBoss"] as Newtonsoft.Json.Linq.JObject;
			GameStateBattle.BattlePVE(global::FC.Util.ParseInt(npcBoss["battleId"]), battleMsgName);
		}
		else if (jObject.Property("player") != null)
		{
			GameStateBattle.BattlePVP(opponentPlayerID_, bigArenaID_, childArenaID_);
		}
		else if (jObject.Property("guildPlayer") != null)
		{
			GameStateBattle.BattleGuildMember(opponentPlayerID_);
		}
		else if (jObject.Property("guildBoss") != null)
		{
			Newtonsoft.Json.Linq.JObject guildBoss = jObject["guildBoss"] as Newtonsoft.Json.Linq.JObject;
			GameStateBattle.BattlePVE(global::FC.Util.ParseInt(guildBoss["battleId"]), battleMsgName);
		}
		else if (jObject.Property("cityPlayer") != null)
		{
			GameStateBattle.BattleCityEventGuildMember(cityPlayerID_, cityEventId);
		}
	}

	/// <summary>
	/// A getVSInfo reply pushes this state when it is not stacked; otherwise, as after a resend
	/// from OnContinued, the screen is refreshed in place. It returns true when the reply is
	/// handled and false for any other id.
	/// </summary>
	public override bool OnNetEvent(string id, Newtonsoft.Json.Linq.JToken data)
	{
		switch (id)
		{
		case "getVSInfo":
			if (!IsStateInStack("Versus"))
			{
				global::FC.Scene.SceneInfo sceneInfo = global::FC.Facade.Instance.sceneManager.GetSceneInfo(battleSceneName);
				// A scene that is not in the pack is downloaded first, and the download state
				// pushes Versus with the same data when done.
				if (sceneInfo.isInPack)
				{
					global::FC.State.GameState.PushState("Versus", data);
				}
				else
				{
					global::System.Collections.Generic.List<string> list = new global::System.Collections.Generic.List<string>();
					list.Add(sceneInfo.path);
					GameStateDownload.PushState("Versus", data, list);
				}
			}
			else
			{
				UpdateInfo(data as Newtonsoft.Json.Linq.JObject);
			}
			return true;
		default:
			return false;
		}
	}

	private void OnSceneStart(global::FC.Scene.SceneController sc)
	{
		global::FC.Debug.Log("Loading versus scene ok");
		float aspect = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
		float x = 0.6f;
		// Maps the aspect ratio onto 0..1: at 4:3, (1.333-1.333)/0.444 gives 0, and at 16:9,
		// (1.778-1.333)/0.444 gives 1. Mathf.Lerp clamps, so narrower screens give 0 and wider
		// ones give 1.
		float z = global::UnityEngine.Mathf.Lerp(0f, 1f, (aspect - 1.3333334f) / 0.44444442f);
		UnityEngine.GameObject stonePrefab = global::FC.Assets.Load<UnityEngine.GameObject>("Art/UI/Combat/VersusStone");
		// If the prefab fails to load, no stones are made, the panel fields stay null and
		// UpdateInfo skips them.
		if (stonePrefab != null)
		{
			UnityEngine.GameObject selfStone = UnityEngine.Object.Instantiate(stonePrefab) as UnityEngine.GameObject;
			global::FC.Util.Parent(sc.gameObject, selfStone);
			// The stones sit 3.2 apart plus twice z on the z axis: at 16:9 the self stone is at
			// 3.2 and the enemy stone at -2.0.
			selfStone.transform.localPosition = new UnityEngine.Vector3(-2.25f, 7.3f, 1.6f + x + z);
			selfStone.transform.localEulerAngles = new UnityEngine.Vector3(0f, 60f, 0f);
			UnityEngine.GameObject selfPanel = global::FC.Util.GetObject(selfStone, "panel");
			global::FC.UI.UINode selfNode = selfPanel.GetComponent<global::FC.UI.UINode>();
			selfName = selfNode.GetUINode("ID_Name");
			selfHPNum = selfNode.GetUINode("ID_HP");
			selfATK = selfNode.GetUINode("ID_ATK");
			selfLevel = selfNode.GetUINode("ID_Level");
			selfRank = selfNode.GetUINode("ID_Rank");
			UnityEngine.GameObject enemyStone = UnityEngine.Object.Instantiate(stonePrefab) as UnityEngine.GameObject;
			global::FC.Util.Parent(sc.gameObject, enemyStone);
			enemyStone.transform.localPosition = new UnityEngine.Vector3(-2.25f, 7.3f, -1.6f + x - z);
			enemyStone.transform.localEulerAngles = new UnityEngine.Vector3(0f, 120f, 0f);
			UnityEngine.GameObject enemyPanel = global::FC.Util.GetObject(enemyStone, "panel");
			global::FC.UI.UINode enemyNode = enemyPanel.GetComponent<global::FC.UI.UINode>();
			enemyName = enemyNode.GetUINode("ID_Name");
			enemyHPNum = enemyNode.GetUINode("ID_HP");
			enemyATK = enemyNode.GetUINode("ID_ATK");
			enemyLevel = enemyNode.GetUINode("ID_Level");
			enemyRank = enemyNode.GetUINode("ID_Rank");
			// Now that the panel nodes exist, the stored reply is applied again to fill names, HP,
			// ATK, level and rank.
			UpdateInfo();
			global::FC.Coroutines.SetTimeout(PlayStoneSFX, 350);
		}
	}

	private void PlayStoneSFX()
	{
		global::SoundHelper.PlaySFX("SFX/Battle/StoneDrop");
	}

	private global::System.Collections.IEnumerator PlayBattleAnim()
	{
		global::SoundHelper.PlaySFX("UI/Battle/Button");
		// Waits one frame after the click sound before OnEnterBattle starts the battle.
		yield return null;
		OnEnterBattle();
	}
}
