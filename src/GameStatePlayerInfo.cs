/*
 * Shows a player profile screen, either for the local player or for another player, depending on
 * the PlayerInfo passed on entry. OnEnter creates a per-state card data store, builds the screen
 * and fills it through SetContent. SetContent looks up named UI nodes, binds click handlers, and
 * then either writes another player's fixed values or links nodes to the shared "playerinfo" data
 * store. OnShow sets the side menu and background, and OnLeave deletes the card store, pops the
 * screen and disables the menu. A name change passes through an item confirmation prompt before a
 * "changeName" request is sent, and a world change sends "getOnlineServer", whose reply OnNetEvent
 * turns into a "WorldChange" state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using PrivetorLab.Util;

using FC;
using FC.State;
using FC.UI;
using KUtil = PrivetorLab.Util.KUtil;


class GameStatePlayerInfo: GameState {

	public const string StateName = "playerInfo";
	/// <summary>
	/// Name of the card data store. RegisterDataStore, InitDataStore and UnregisterDataStore all
	/// use it, and so do the figure links made in SetContent.
	/// </summary>
	public string DataStore_PlayerInfoCard = "DataStorePlayerInfoCard";

	private UIInput nameInput;
	private UILabel playerName;
	private PlayerInfo playerInfoData;
	/// <summary>
	/// A single instance that is refilled from the guild's crest fields when viewing another player
	/// who belongs to a guild.
	/// </summary>
	private CrestSetting curCrestSetting = new CrestSetting();

	//ap bp
	private UIProgressBar apBar;
	private UIProgressBar bpBar;
	private UIProgressBar expBar;
	private UILabel apValue;
	private UILabel bpValue;
	private UILabel expValue;
	/// <summary>
	/// The last AP/BP numbers shown. The bar update methods and the AP/BP click handlers all
	/// overwrite them.
	/// </summary>
	private float curApNum;
	private float curBpNum;
	private float maxApNum;
	private float maxBpNum;

	public override string id {
		get { return StateName; }
	}

	public override void Initialize() {

	}

	public override void Dispose() {
		base.Dispose();
	}

	/// <summary>
	/// Input that is not a PlayerInfo returns here, so no card store is created and no screen is
	/// pushed.
	/// </summary>
	protected override void OnEnter(object data) {
		playerInfoData = data as PlayerInfo;
		if ( playerInfoData == null ) {
			return;
		}

		// The store must exist before SetContent runs, because InitDataStore inside it fetches the
		// store by name.
		RegisterDataStore();

		UIScreen screen = CreateScreen( GameStatePlayerInfo.StateName );
		SetContent( screen );
		// The 10 passed here matches the PopScreen(10) in OnLeave.
		PushScreen( screen, 10 );
	}

	protected override void OnShow() {
		setMenuAndBackground();
	}



	protected override void OnLeave() {
		UnregisterDataStore();
		PopScreen( 10 );
		DisableState( "menu" );
	}

	/// <summary>
	/// Returns true only when a "getOnlineServer" reply arrives while this state is shown. Every
	/// other case returns false, leaving the event for other handlers.
	/// </summary>
	public override bool OnNetEvent(string id, JToken data) {
		switch (id) {
		case "getOnlineServer":
			if ( isShow == false ) {
				break;
			}
			// The reply text is re-parsed into WorldChangeData and handed to the world change
			// state.
			WorldChangeData worldChangeData = JSON.ParseObject<WorldChangeData>( data.ToString() );
			PushState( "WorldChange", worldChangeData );
			return true;
		}
		return false;
	}

	void setMenuAndBackground() {
		GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();

		// When viewing another player or using the special back mode, the menu has a single back
		// item that calls OnClickBack. The own-profile menu instead names target states such as
		// "GotoChrome".
		if ( playerInfoData.isOtherPlayer == true || playerInfoData.useSpecialBack == true) {
			menuData.AddMenuItem("back", "sidebar.common.back", null, OnClickBack, false);
		} else {
			menuData.AddMenuItem("points", "sidebar.playerInfo.stats", "GotoPoints",null, PlayerInfoUtil.level <= 10, false);
			menuData.AddMenuItem("party", "sidebar.chrome.party", "GotoParty", null, false);
			menuData.AddMenuItem("help", "sidebar.chrome.help","GotoHelp", null, false);
			menuData.AddMenuItem("back","sidebar.common.back", "GotoChrome", null, false);
		}

		ActiveState("menu", menuData);
		ActiveState("Background", "Art/Common/background/common_bg");
		DisableState( "ChatDialoge" );
	}
		
	/// <summary>
	/// Only works on the player's own profile. It reveals the hidden name input and focuses it so
	/// typing goes there.
	/// </summary>
	void OnEditName(GameObject obj) {
		if ( playerInfoData.isOtherPlayer == true ) {
			return;
		}
		nameInput.gameObject.SetActive( true );
		UICamera.selectedObject = nameInput.gameObject;
	}

	/// <summary>
	/// The typed name stays in nameInput.value. The prompt's result arrives later in
	/// ChangeNameCallBack.
	/// </summary>
	void OnSubmitName(GameObject obj) {
		nameInput.gameObject.SetActive( false );
		UseItemConfirmingData data = new UseItemConfirmingData(5, string.Empty, 1, false
                                                               , ChangeNameCallBack);
		PushState( "UserItemPrompt", data );
	}

	/// <summary>
	/// The request is sent only if the prompt was confirmed and a "changeName" request exists. In
	/// any other case, ResetName puts back the stored name.
	/// </summary>
	public void ChangeNameCallBack(bool ok) {
		if ( ok ) {
			FC.Net.Request changeNameRequest = GameState.GetRequest("changeName");
			if(changeNameRequest != null ) {
				// Invalid characters are filtered again before sending, even though
				// validateUseName already filters each typed character.
				string  checkVaildChar = KUtil.filterInvalidUTF83Char(nameInput.value) ;
				changeNameRequest.AddData("name", checkVaildChar);
				FC.Debug.Log("change name : "+checkVaildChar);
				SendRequest(changeNameRequest, null);
				return;
			}
		}
		ResetName();

	}

	/// <summary>
	/// Restores both the label and the input from PlayerInfoUtil.name. It does nothing if
	/// SetContent never found these nodes.
	/// </summary>
	void ResetName() {
		if ( playerName == null || nameInput == null ) {
			return;
		}
		playerName.text = PlayerInfoUtil.name;
		nameInput.value = playerName.text;
	}

	/// <summary>
	/// For "item:25" the result is 25. If the second part is not an integer, TryParse sets the
	/// result to 0. The string must contain at least one ':'.
	/// </summary>
	void parseItemPrice(string origiStr, ref int result) {
		string[] parametersInConfig = origiStr.Split(':');
		Int32.TryParse( parametersInConfig[1], out result );
	}

	/// <summary>
	/// Gives progress inside the current level. For example, exp 1500, lastExp 1000 and nextExp
	/// 2000 produce "500/1000".
	/// </summary>
	void getExpString(out string result) {
		FC.DS.DataStore ds =  Facade.Instance.dataStoreManager.GetDataStore("playerinfo");
		JObject obj = ds.GetValue(string.Empty) as JObject;
		int exp = obj.Value<int>("exp");
		int lastExp = obj.Value<int>("lastExp");
		int nextExp = obj.Value<int>("nextExp");
		int first = exp - lastExp;
		int second = nextExp - lastExp;
		result = first.ToString()+"/"+second.ToString();
	}

	/// <summary>
	/// Maps the numeric world id stored under "login" to its display name.
	/// </summary>
	void getWorldString(out string result) {
		FC.DS.DataStore ds =  Facade.Instance.dataStoreManager.GetDataStore("login");
		JObject obj = ds.GetValue(string.Empty) as JObject;
		int world = obj.Value<int>("world");
		result = RealmInfo.GetWorldName(world);
	}

	/// <summary>
	/// AP/BP values are shown as the raw strings and then parsed to floats for the bar fractions.
	/// For example, curAP "30" and maxAP "50" display "30/50" and fill the bar to 0.6. Exp uses the
	/// same level-relative math as getExpString.
	/// </summary>
	void UpDateApBpExpBar(JObject data) {
		// apValue is only assigned if SetContent got past the name input check, so this guards the
		// other label and bar fields as well.
		if ( apValue == null ) {
			return;
		}
		string curAP = data.Value<string>("curAP");
		string maxAP = data.Value<string>("maxAP");
		string curBP = data.Value<string>("curBP");
		string maxBP = data.Value<string>("maxBP");
		string apResult = curAP + "/" + maxAP;
		string bpResult =curBP + "/" + maxBP;
		apValue.SetData(apResult);
		bpValue.SetData(bpResult);
		curApNum = float.Parse(curAP);
		maxApNum = float.Parse(maxAP);
		apBar.SetProgress(curApNum / maxApNum);
		curBpNum = float.Parse(curBP);
		maxBpNum = float.Parse(maxBP);
		bpBar.SetProgress(curBpNum / maxBpNum);

		float exp = data.Value<float>("exp");
		float lastExp = data.Value<float>("lastExp");
		float nextExp = data.Value<float>("nextExp");
		float first = exp - lastExp;
		float second = nextExp - lastExp;
		string resultText = first.ToString()+"/"+second.ToString();
		expValue.SetData(resultText);
		expBar.SetProgress(first / second);
	}



	/// <summary>
	/// Same layout as UpDateApBpExpBar, but the numbers come from playerInfoData.info. They are
	/// turned into strings and then parsed back for the bar fractions.
	/// </summary>
	void updateOtherPlayerApBpExpBar() {
		if ( playerInfoData == null || apValue == null ) {
			return;
		}
		string curAP = playerInfoData.info.curAP.ToString();
		string maxAP = playerInfoData.info.maxAP.ToString();
		string curBP = playerInfoData.info.curBP.ToString();
		string maxBP = playerInfoData.info.maxBP.ToString();
		string apResult = curAP + "/" + maxAP;
		string bpResult =curBP + "/" + maxBP;
		apValue.SetData(apResult);
		bpValue.SetData(bpResult);
		curApNum = float.Parse(curAP);
		maxApNum = float.Parse(maxAP);
		apBar.SetProgress(curApNum / maxApNum);
		curBpNum = float.Parse(curBP);
		maxBpNum = float.Parse(maxBP);
		bpBar.SetProgress(curBpNum / maxBpNum);

		float exp = playerInfoData.info.exp;
		float lastExp = playerInfoData.info.lastExp;
		float nextExp = playerInfoData.info.nextExp;
		float first = exp - lastExp;
		float second = nextExp - lastExp;
		string resultText = first.ToString()+"/"+second.ToString();
		expValue.SetData(resultText);
		expBar.SetProgress(first / second);
	}

	/// <summary>
	/// Uses the live AP from PlayerInfoUtil rather than the displayed value. Below max it opens the
	/// item prompt (type 2); at or above max it shows the stamina confirmation message.
	/// </summary>
	void OnClickApBar(GameObject obj) {
		curApNum = PlayerInfoUtil.curRealTimeAP;
		maxApNum = PlayerInfoUtil.maxAP;
		if ( curApNum < maxApNum ) {
			UseItemConfirmingData data = new UseItemConfirmingData(2, string.Empty, 1, true, null);
			PushState( "UserItemPrompt", data );
		} else {
			string message = StringUtil.GetString("chrome.stamina.confirmation");
			ConfirmDialogeData data = new ConfirmDialogeData(message, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
			FC.State.GameState.PushState("confirmDialoge", data);
		}
	}

	/// <summary>
	/// Same flow as OnClickApBar for BP, using item type 1 and the mana message.
	/// </summary>
	void OnClickBpBar(GameObject obj) {
		curBpNum = PlayerInfoUtil.curRealTimeBP;
		maxBpNum = PlayerInfoUtil.maxBP;
		if ( curBpNum < maxBpNum ) {//useItem
			UseItemConfirmingData data = new UseItemConfirmingData(1, string.Empty, 1, true, null);
			PushState( "UserItemPrompt", data );
		} else {
			string message = StringUtil.GetString("chrome.mana.confirmation");
			ConfirmDialogeData data = new ConfirmDialogeData(message, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
			FC.State.GameState.PushState("confirmDialoge", data);
		}
	}

	/// <summary>
	/// Runs as the input's onValidate for each typed character. Returning '\0' tells the input to
	/// drop the character when the filter removes it.
	/// </summary>
	char validateUseName(string text, int charIndex, char addedChar) {
		string checkChar = KUtil.filterInvalidUTF83Char(addedChar.ToString());
		if (checkChar == string.Empty) {
			return '\0';
		} else {
			return addedChar;
		}
	}

	/// <summary>
	/// Looks up every node by name, so a renamed node in the screen layout makes the matching
	/// lookup return null.
	/// </summary>
	private void SetContent(UIScreen root) {

		if( playerInfoData == null ) {
			return;
		}

		UINode levelValueNode = root.GetUINode("PlayerInfo_Level");
		UINode playerNameNode = root.GetUINode("PalyerInfo_Name");
		playerName = playerNameNode as UILabel;

		UINode nameInputNode = root.GetUINode("ForInput");
		nameInput = nameInputNode.GetComponent<UIInput>();

		// Without the input component the method stops here, before any bar, label or listener is
		// assigned. The later null checks on apValue rely on this.
		if ( nameInput == null ) {
			return;
		}

		nameInput.onValidate = this.validateUseName;

		// The input stays hidden until OnEditName shows it.
		nameInputNode.gameObject.SetActive(false);

		UINode worldValueNode = root.GetUINode("PlayerInfo_Realm");
		UINode winLabelNode = root.GetUINode("PlayerInfo_BossWins");
		UINode lskValueNode = root.GetUINode("PlayerInfo_LS");
		UINode uccValueNode = root.GetUINode("PlayerInfo_UCC");

		UINode prLabelNode = root.GetUINode("RankValue");
		UINode gameNode = root.GetUINode("GuildName");

		UINode apBarNode = root.GetUINode("apBar_apTex");
		UINode bpBarNode = root.GetUINode("bpBar_BpTex");
		UINode apValueNode1 = root.GetUINode("ApValue");
		apValue = apValueNode1 as UILabel;
		UINode bpValueNode1 = root.GetUINode("BpValue");
		bpValue = bpValueNode1 as UILabel;
		UINode expValueNode1 = root.GetUINode("PlayerExp");
		expValue = expValueNode1 as UILabel;
		apBar = root.GetUINode("ApBar") as UIProgressBar;
		bpBar = root.GetUINode("BpBar") as UIProgressBar;
		expBar = root.GetUINode("levelExpBar") as UIProgressBar;

		// The caption labels are filled from the string table. The values next to them are filled
		// further below, depending on whose profile this is.
		UILabel idNameNode = root.GetUINode("ID_NAME") as UILabel;
		string nameText = StringUtil.GetString("common.name");
		idNameNode.SetData(nameText);

		UILabel idWorldNode = root.GetUINode("ID_WORLD") as UILabel;
		string worldText = StringUtil.GetString("common.world");
		idWorldNode.SetData(worldText);

		UILabel idWinNode = root.GetUINode("ID_BOSSWINS") as UILabel;
		string winText = StringUtil.GetString("common.bossWins");
		idWinNode.SetData(winText);

		UILabel idLSKNode = root.GetUINode("ID_LSKS") as UILabel;
		string lskText = StringUtil.GetString("common.longeststreak");
		idLSKNode.SetData(lskText);

		UILabel idUCCNode = root.GetUINode("ID_UCC") as UILabel;
		string uccText = StringUtil.GetString("common.uniquecardscollected");
		idUCCNode.SetData(uccText);

		UILabel idPRNode = root.GetUINode("ID_PR") as UILabel;
		string prText = StringUtil.GetString("common.deckRank");
		idPRNode.SetData(prText);

		UILabel profileTitleNode = root.GetUINode("Profile") as UILabel;
		string profileText = StringUtil.GetString("profile.title");
		profileTitleNode.SetData(profileText);

		// player name change
		UINode nameEditBtnNode = root.GetUINode("NameEditBtn");
		UIEventListener listener = UIEventListener.Get( nameEditBtnNode.gameObject );
		listener.onClick = OnEditName;

		//world change
		UINode worldChangeBtnNode = root.GetUINode("worldChangeBtn");
		UIEventListener listenerWC = UIEventListener.Get( worldChangeBtnNode.gameObject );
		listenerWC.onClick = onClickWorldChangeBtn;

		listener = UIEventListener.Get(nameInput.gameObject);
		listener.onSubmit = OnSubmitName;

		//ap and bp
		listener = UIEventListener.Get(apBar.gameObject);
		listener.onClick = OnClickApBar;
		listener = UIEventListener.Get(apBarNode.gameObject);
		listener.onClick = OnClickApBar;
		listener = UIEventListener.Get(bpBar.gameObject);
		listener.onClick = OnClickBpBar;
		listener = UIEventListener.Get(bpBarNode.gameObject);
		listener.onClick = OnClickBpBar;

		UINode goChromeBtn = root.GetUINode("GoChrome");
		listener = UIEventListener.Get( goChromeBtn.gameObject );
		listener.onClick = OnGoToChrome;

		// Another player's profile writes fixed values once and shows the mail and block buttons
		// instead of the AP/BP bar group.
		if ( playerInfoData.isOtherPlayer == true ) {
			BasePlayerInfo otherPlayersInfo = playerInfoData.info;
			UINode apbpNode = root.GetUINode("ApBpBar");
			apbpNode.gameObject.SetActive(false);
			apbpNode = root.GetUINode("MailAndBlock");
			apbpNode.gameObject.SetActive(true);
			// A guild member gets the "HasAliance" group with crest and guild name, filled through
			// the nodes suffixed "1". Without a guild, the "NoAliance" group uses the nodes found
			// earlier and shows the clan instead.
			if (playerInfoData.guild != null) {
				//new layout
				apbpNode = root.GetUINode("HasAliance");
				apbpNode.gameObject.SetActive(true);
				apbpNode = root.GetUINode("NoAliance");
				apbpNode.gameObject.SetActive(false);
				curCrestSetting.crestShapeID = playerInfoData.guild.crestShapeId;
				curCrestSetting.crestStyleID = playerInfoData.guild.crestStyleId;
				curCrestSetting.crestEmblemID = playerInfoData.guild.crestEmblem;
				curCrestSetting.crestBaseColorID = playerInfoData.guild.crestBaseColor;
				curCrestSetting.crestPrimaryColorID = playerInfoData.guild.crestPrimaryColor;
				apbpNode = root.GetUINode("AlianceIcon");
				GuildCrestUtil.UpdateCrestPreview(apbpNode,curCrestSetting);
				UILabel allianceName = root.GetUINode("ID_AlianceName") as UILabel;
				allianceName.text = playerInfoData.guild.guildName;
				UISpriteAtlas prSpriteNode1 = root.GetUINode("RankValue1") as UISpriteAtlas;
				prSpriteNode1.spriteName = otherPlayersInfo.deckRank.ToLower();
				UILabel bossNode1 = root.GetUINode("PlayerInfo_BossWins1") as UILabel;
				bossNode1.text = otherPlayersInfo.pvewin.ToString();
				UILabel lskNode1 = root.GetUINode("PlayerInfo_LS1") as UILabel;
				lskNode1.text = otherPlayersInfo.longestStreak.ToString();
				UILabel uccNode1 = root.GetUINode("PlayerInfo_UCC1") as UILabel;
				uccNode1.text = otherPlayersInfo.uniqueCards.ToString();
			}else {
				//old layout
				apbpNode = root.GetUINode("HasAliance");
				apbpNode.gameObject.SetActive(false);
				apbpNode = root.GetUINode("NoAliance");
				apbpNode.gameObject.SetActive(true);
				UILabel bossNode = winLabelNode as UILabel;
				bossNode.SetData(otherPlayersInfo.pvewin);
				UILabel lskNode = lskValueNode as UILabel;
				lskNode.SetData(otherPlayersInfo.longestStreak);
				UILabel uccNode = uccValueNode as UILabel;
				uccNode.SetData(otherPlayersInfo.uniqueCards);
				UISpriteAtlas prSpriteNode = prLabelNode as UISpriteAtlas;
				prSpriteNode.spriteName = otherPlayersInfo.deckRank.ToLower();
				UILabel gameNode1 = gameNode as UILabel;
				gameNode1.SetData(otherPlayersInfo.clan);
			}
			// Called only after the bar and label fields above are assigned, because it reads
			// them.
			updateOtherPlayerApBpExpBar();
			UILabel worldNode = worldValueNode as UILabel;
			worldNode.SetData(otherPlayersInfo.worldId);
			UILabel levelNode = levelValueNode as UILabel;
			levelNode.SetData(otherPlayersInfo.level);
			playerName.SetData(otherPlayersInfo.name);
			//add the Block and Mail funtion
			apbpNode = root.GetUINode("BLOCK");
			UIEventListener.Get(apbpNode.gameObject).onClick = OnClickBlock;
			apbpNode = root.GetUINode("MAIL");
			UIEventListener.Get(apbpNode.gameObject).onClick = OnClickMail;
			//add the card preview img part
			InitDataStore(playerInfoData.info.leaderCard);
			UIReference previewParent =  root.GetUINode("Card") as UIReference;
			UINode previewNode = previewParent.refObject;
			UIDataLinkFigure.Link(previewNode, DataStore_PlayerInfoCard, string.Empty, 0, 1.3f,1.3f);
		} else { // current layout logic
			// link continue data
			UIGeneralNodeLink.Link(levelValueNode, "playerinfo", "level");
			UIGeneralNodeLink.Link(playerName, "playerinfo", "name");

			UILabel worldNode = worldValueNode as UILabel;
			string world = string.Empty;
			getWorldString( out world );
			worldNode.SetData(world);

			UIGeneralNodeLink.Link(winLabelNode, "playerinfo", "pvewin");
			UIGeneralNodeLink.Link(lskValueNode, "playerinfo", "longestStreak");
			UIGeneralNodeLink.Link(uccValueNode, "playerinfo", "uniqueCards");
			UIGeneralNodeLink.Link(gameNode, "playerinfo", "clan");

			//new layout
			UINode apbpNode = root.GetUINode("HasAliance");
			apbpNode.gameObject.SetActive(false);
			apbpNode = root.GetUINode("NoAliance");
			apbpNode.gameObject.SetActive(true);
			apbpNode = root.GetUINode("MailAndBlock");
			apbpNode.gameObject.SetActive(false);
			apbpNode = root.GetUINode("ApBpBar");
			apbpNode.gameObject.SetActive(true);
			// The AP/BP group is visible on this path only, and it is linked to the "playerinfo"
			// store.
			ChromeApBpDataLink.Link(apbpNode, "playerinfo", string.Empty, false);

			apbpNode = root.GetUINode("HasAliance");
			apbpNode.gameObject.SetActive(false);

			//new layout end
			FC.DS.DataStoreJson ds = Facade.Instance.dataStoreManager.GetDataStore("playerinfo") as FC.DS.DataStoreJson;
			JObject obj = ds.GetValue(string.Empty) as JObject;
			UpDateApBpExpBar(obj);

			//rank
			string deckRankText = PartyUtil.GetDeckRankByStar(DeckProxy.PartyType.QUEST);
			UISpriteAtlas prSpriteNode = prLabelNode as UISpriteAtlas;
			prSpriteNode.spriteName = deckRankText;

			//leader image
			List<DeckItemVO> list = PartyUtil.GetAllLeader(DeckProxy.PartyType.QUEST,false);
			// The card preview is linked only when at least one quest leader exists, and it uses
			// the first one.
			if ( list.Count > 0 ) {
				InitDataStore(list[0]);
				UIReference previewParent =  root.GetUINode("Card") as UIReference;
				UINode previewNode = previewParent.refObject;
				UIDataLinkFigure.Link(previewNode, DataStore_PlayerInfoCard, string.Empty, 0, 1.3f,1.3f);
			}
		}
	}

	/// <summary>
	/// Toggles the ignore state for the other player's uid and shows a message matching the new
	/// state. It does nothing on the player's own profile.
	/// </summary>
	void OnClickBlock(GameObject go) {
		if(playerInfoData.isOtherPlayer){
			if (ChatMgr.Instance.IsUserIgnored( playerInfoData.info.uid )) {
				ChatMgr.Instance.CancelIgnoreUser( playerInfoData.info.uid );
				ShowNotifyMessage("chat.unblockuser");
			} else {
				ChatMgr.Instance.IgnoreUser( playerInfoData.info.uid );
				ShowNotifyMessage("chat.blockuser");
			}
		}

	}

	void ShowNotifyMessage(string msg) {
		string message = StringUtil.GetString( msg);
		ConfirmDialogeData data = new ConfirmDialogeData( message, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
		Facade.Instance.stateManager.PushState( "confirmDialoge", data );
	}

	/// <summary>
	/// Opens a new message addressed to the viewed player, with the subject flagged as empty.
	/// </summary>
	void OnClickMail(GameObject go) {
		MailItemVO data = new MailItemVO();
		data.sendToName = playerInfoData.info.name;
		data.nullSubject = true;
		PushState("newMessage", data);
	}

	private void OnGoToChrome( GameObject obj ) {
		GameState.GotoState( "chrome", null , true);
		SoundHelper.PlaySFX("UI/Button/Tap");
	}

	/// <summary>
	/// The state is only popped in the same two cases that make setMenuAndBackground add this
	/// handler.
	/// </summary>
	void OnClickBack(GameStateMenu.MenuDataItem item) {
		if ( playerInfoData.isOtherPlayer == true || playerInfoData.useSpecialBack == true) {
			this.PopState();
		}
	}

	/// <summary>
	/// The store's lifetime matches the state: it is created in OnEnter and deleted in OnLeave.
	/// </summary>
	void RegisterDataStore() {
		CreateDataStoreClass<DeckItemVO>( DataStore_PlayerInfoCard);
	}
	
	void UnregisterDataStore() {
		DeleteDataStore( DataStore_PlayerInfoCard);
	}

	void InitDataStore(DeckItemVO item) {
		FC.DS.DataStore ds = GetDataStore( DataStore_PlayerInfoCard);
		ds.SetValue(string.Empty, item);
	}

	/// <summary>
	/// Only on the player's own profile. A missing request does nothing, and the reply is handled
	/// in OnNetEvent.
	/// </summary>
	void onClickWorldChangeBtn(GameObject obj) {
		if (playerInfoData.isOtherPlayer == true) {
			return;
		}
		FC.Net.Request request = GetRequest("getOnlineServer");
		if(request != null ) {
			SendRequest(request, null);
		}
	}
}
