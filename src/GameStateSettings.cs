using System;
using FC;
using FC.DS;
using FC.State;
using FC.UI;


using UnityEngine;

/// <summary>
/// Runs the settings screen: music and sound-effect toggles, links to the privacy and terms pages,
/// and entry points to the language and help states. OnEnter caches the toggle visuals, binds every
/// button, copies the sound flags from SoundHelper, and localizes the labels. Toggle clicks update
/// the visuals, the cached flag and SoundHelper together. SetMenuAndBackground builds the side menu
/// with account items. It runs again from OnContinued when the player returns from a pushed state,
/// and OnLeave removes the screen and disables the menu.
/// </summary>
class GameStateSettings : GameState
{
	public const string StateName = "Settings";

	/// <summary>
	/// Each toggle option has a selected and an unselected node; updateMusicUI and updateSfxUI show
	/// exactly one node of each pair.
	/// </summary>
	private UINode musicOnSelNode;
	private UINode musicOnUnSelNode;
	private UINode musicOffSelNode;
	private UINode musicOffUnSelNode;
	private UINode sfxOnSelNode;
	private UINode sfxOnUnSelNode;
	private UINode sfxOffSelNode;
	private UINode sfxOffUnSelNode;

	/// <summary>
	/// Local copies of the SoundHelper flags, refreshed in OnEnter; the click handlers use them to
	/// ignore clicks on the option that is already active.
	/// </summary>
	private bool isMusicOn = true;
	private bool isSfxOn = true;

    /// <summary>
    /// Opened in the external browser by the privacy and terms buttons.
    /// </summary>
    private String pvivacyURL = "http://privacy.example/certified-policy/mobile/app/en/index.html";
    private String termOfServiceURL = "https://www.publisher.example/corporate/partner/terms-of-service";

	public override string id
	{
		get { return StateName;}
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
		this.SetMenuAndBackground();
	}

	protected override void OnEnter(object data)
	{
		UIScreen screen = CreateScreen(StateName);

		musicOnSelNode = screen.GetUINode("MusicOnSel");
		musicOnUnSelNode = screen.GetUINode("MusicOnUnSel");

		UINode musicOn = screen.GetUINode("MusicOn");

		UIEventListener.Get(musicOn.gameObject).onClick = OnClickMusicOn;
		musicOffSelNode = screen.GetUINode("MusicOffSel");
		musicOffUnSelNode = screen.GetUINode("MusicOffUnSel");

		UINode musicOff = screen.GetUINode("MusicOff");
		UIEventListener.Get(musicOff.gameObject).onClick = OnClickMusicOff;

		sfxOnSelNode = screen.GetUINode("SFXOnSel");
		sfxOnUnSelNode = screen.GetUINode("SFXOnUnSel");

		UINode sfxOn = screen.GetUINode("SFXOn");
		UIEventListener.Get(sfxOn.gameObject).onClick = OnClickSfxOn;

		sfxOffSelNode = screen.GetUINode("SFXOffSel");
		sfxOffUnSelNode = screen.GetUINode("SFXOffUnSel");

		UINode sfxOff = screen.GetUINode("SFXOff");
		UIEventListener.Get(sfxOff.gameObject).onClick = OnClickSfxOff;

		UINode goChrome = screen.GetUINode("GoChrome");
		UIEventListener.Get(goChrome.gameObject).onClick = OnGoToChrome;

        UINode privacy = screen.GetUINode("Privacy");
        UIEventListener.Get(privacy.gameObject).onClick = OnClickPrivacyBtn;


        UINode termOfService = screen.GetUINode("TermService");
        UIEventListener.Get(termOfService.gameObject).onClick = OnClickTermOfServiceBtn;



		// The nodes must already be cached before these update calls, since both methods
		// dereference them.
		isMusicOn = SoundHelper.isMusicOn;
		isSfxOn = SoundHelper.isSFXOn;

		updateMusicUI(isMusicOn);
		updateSfxUI(isSfxOn);

		UINode languageBtn = screen.GetUINode("ID_Language");
		UIEventListener.Get(languageBtn.gameObject).onClick = OnClickLanguage;

		UINode helpBtn = screen.GetUINode("ID_Help");
		UIEventListener.Get(helpBtn.gameObject).onClick = OnClickHelp;

		fixHardCodeStr(screen, "Title_Setting", "setting.title");
		fixHardCodeStr(screen, "MusicLabel", "setting.music");
		fixHardCodeStr(screen, "SFX_label", "setting.sfx");

		fixHardCodeStr(screen, "on1_lablel", "setting.on");
		fixHardCodeStr(screen, "off1_label", "setting.off");

		fixHardCodeStr(screen, "on2_label", "setting.on");
		fixHardCodeStr(screen, "off2_label", "setting.off");

		fixHardCodeStr(screen, "PrivacyPolicyLabel", "setting.privacypolicy");



        fixHardCodeStr(screen, "TermOfServiceLabel", "setting.link.termofservice");



		// The menu and background are activated before the screen is pushed into group 10, which
		// OnLeave pops.
		SetMenuAndBackground();

		PushScreen(screen, 10);
	}

	/// <summary>
	/// The node must be a UILabel; otherwise the as-cast yields null and SetData throws.
	/// </summary>
	private void fixHardCodeStr(UIScreen root, string nodePath, string keyStr)
	{
		UILabel label = root.GetUINode(nodePath) as UILabel;

		String str = StringUtil.GetString(keyStr);

		label.SetData(str);
	}

	/// <summary>
	/// Disabling "menu" here undoes the menu state that SetMenuAndBackground activated.
	/// </summary>
	protected override void OnLeave()
	{
		PopScreen(10);
		GameState.DisableState("menu");
	}

	private void SetMenuAndBackground()
	{
		GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
		menuData.AddMenuItem("privetorID", "sidebar.PrivetorID", null, OnGotoPrivetorID, false, false, false);
		menuData.AddMenuItem("facebook", "sidebar.Facebook", null, OnGotoFaceBook, false, false, false);
		menuData.AddMenuItem("googleGameCenter", "sidebar.GoogleGameCenter", null, OnGotoGameCenter, false, false, false);
		// The "SyvoRa" item is added only when wbStatus is 0. Then the menu has five items; for
		// any other value it has four.
		int wbstatus = GameState.GetDataStore("globalinfo").GetValue<int>("wbStatus");
		if (wbstatus == 0) {
			menuData.AddMenuItem("SyvoRa", "sidebar.chrome.SyvoRa", null, OnSyvoRa, false, false, false);
		}
		// This item names an action string instead of a callback, unlike the items above.
		menuData.AddMenuItem("back", "sidebar.common.back", "GotoChrome", null, false, false, false);

		GameState.ActiveState("menu", menuData, true);

		GameState.ActiveState("Background", "Art/Common/background/common_bg", true);
	}

	private void OnGoToChrome(GameObject obj)
	{
		GameState.GotoState("chrome", null, true);
		SoundHelper.PlaySFX("UI/Button/Tap", 1);
	}

	private void OnGotoFaceBook(GameStateMenu.MenuDataItem go)
	{
		KBFacebookMgr.Instance.LoginFacebook();
	}

	private void OnGotoPrivetorID(GameStateMenu.MenuDataItem go)
	{
		GameState.PushState("PrivetorID", false);
	}

	private void OnSyvoRa(GameStateMenu.MenuDataItem go)
	{
		GameState.PushState("SyvoRa", null);
	}

	private void OnGotoGameCenter(GameStateMenu.MenuDataItem go)
	{
		// An unauthenticated player is sent to OnLoginSucess(false); only an authenticated one
		// gets the game center dialog.
		if (!KBGameCenterMgr.Instance.IsAuthenticated())
		{
			KBGameCenterMgr.Instance.OnLoginSucess(false);
		}
		else
		{
			GameState.PushState("gamecenter_dialog", null);
		}
	}

    private void OnClickPrivacyBtn(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        Application.OpenURL(this.pvivacyURL);
    }

    private void OnClickTermOfServiceBtn(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        Application.OpenURL(this.termOfServiceURL);
    }

	private void OnClickMusicOn(GameObject obj)
	{
		// Visuals, the cached flag and SoundHelper change together, and the tap sound plays only
		// when the state actually changes.
		if (!isMusicOn)
		{
			updateMusicUI(true);
			isMusicOn = true;
			SoundHelper.isMusicOn = true;

			SoundHelper.PlaySFX("UI/Button/Tap", 1);
		}
	}

	private void OnClickMusicOff(GameObject obj)
	{
		if (isMusicOn)
		{
			updateMusicUI(false);
			isMusicOn = false;
			SoundHelper.isMusicOn = false;

			SoundHelper.PlaySFX("UI/Button/Tap", 1);
		}
	}

	private void OnClickSfxOn(GameObject obj)
	{
		if (!isSfxOn)
		{
			updateSfxUI(true);
			isSfxOn = true;
			SoundHelper.isSFXOn = true;

			SoundHelper.PlaySFX("UI/Button/Tap", 1);
		}
	}

	/// <summary>
	/// The SFX flag is turned off before the tap sound is requested.
	/// </summary>
	private void OnClickSfxOff(GameObject obj)
	{
		if (isSfxOn)
		{
			updateSfxUI(false);
			isSfxOn = false;
			SoundHelper.isSFXOn = false;

			SoundHelper.PlaySFX("UI/Button/Tap", 1);
		}
	}

	/// <summary>
	/// The parameter shadows the field. For example, true shows MusicOnSel and MusicOffUnSel and
	/// hides MusicOnUnSel and MusicOffSel.
	/// </summary>
	private void updateMusicUI(bool isMusicOn)
	{
		musicOnSelNode.gameObject.SetActive(isMusicOn);
		musicOnUnSelNode.gameObject.SetActive(!isMusicOn);

		musicOffSelNode.gameObject.SetActive(!isMusicOn);
		musicOffUnSelNode.gameObject.SetActive(isMusicOn);
	}

	private void updateSfxUI(bool isSfxOn)
	{
		sfxOnSelNode.gameObject.SetActive(isSfxOn);
		sfxOnUnSelNode.gameObject.SetActive(!isSfxOn);

		sfxOffSelNode.gameObject.SetActive(!isSfxOn);
		sfxOffUnSelNode.gameObject.SetActive(isSfxOn);
	}

	/// <summary>
	/// Pushed rather than switched, so returning from it calls OnContinued, which rebuilds this
	/// state's menu.
	/// </summary>
	private void OnClickLanguage(GameObject obj)
	{
		GameState.PushState("Language", null);
	}

	private void OnClickHelp(GameObject obj)
	{
		GameState.PushState("help", null);
	}
}
