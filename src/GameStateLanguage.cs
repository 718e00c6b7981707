/*
 * Shows a language picker and applies the chosen language only when the player confirms.
 * Initialize reads the language list text once, and OnEnter loads it into a JSON data store that
 * feeds a grid of language buttons. The static SelectLanguage records the current pick. OnSave
 * either pops the state when nothing changed or stores the new language and asks for a restart.
 * OnLeave deletes the data store and pops the screen group that OnEnter pushed.
 */
using FC;
using FC.DS;
using FC.State;
using FC.UI;
using UnityEngine;
public class GameStateLanguage : GameState
{
	public delegate void Select(string id);
	public const string StateName = "Language";

	public const string LangDataStore = "LanguageDataStore";

	public const string PlayerPrefLanguage = "Playerpref_Langauage";

	/// <summary>
	/// Callback run by SelectLanguage before the id is stored; OnEnter resets it to null, so a
	/// listener must be attached after the state is entered.
	/// </summary>
	public static Select SelecfFunc;

	/// <summary>
	/// Static so SelectLanguage can set it without an instance; OnEnter seeds it with the current
	/// app language so OnSave can tell whether anything changed.
	/// </summary>
	private static string selectLangId = string.Empty;

	private string LanguageString = string.Empty;

	public override string id
	{
		get
		{
			return "Language";
		}
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// The callback runs first, so during the call selectLangId still holds the previous pick.
	/// </summary>
	public static void SelectLanguage(string strlang)
	{
		if (SelecfFunc != null)
		{
			SelecfFunc(strlang);
		}
		selectLangId = strlang;
	}

	public override void Initialize()
	{
		TextAsset textAsset = Assets.Load<TextAsset>("config/Language");
		LanguageString = textAsset.text;
	}

	protected override void OnEnter(object data)
	{
		selectLangId = AppMgr.GetAppLang();
		SelecfFunc = null;
		DataStoreJson dataStore = CreateDataStoreJson("LanguageDataStore");
		// The empty key writes the whole stored text as the store's root value; the grid link
		// below reads its "lang" entry.
		dataStore.SetValue(string.Empty, LanguageString);
		UIScreen uIScreen = CreateScreen("Language");
		UIGrid uIGrid = uIScreen.GetUINode("gridLang") as UIGrid;
		UICustomListLink customlist = UICustomListLink.Link<LanguageBtnDataLink>(uIGrid, "LanguageDataStore", "lang");
		UINode uINode = uIScreen.GetUINode("close");
		UIEventListener.Get(uINode.gameObject).onClick = Close;
		PushScreen(uIScreen, 10);
		SetMenuAndBackground();
	}

	private void OnSave(GameStateMenu.MenuDataItem go)
	{
		// If the pick equals the current language the state simply pops; otherwise the language is
		// saved, the "string" data store version is cleared, and a restart prompt is shown while
		// the state stays open.
		if (selectLangId == AppMgr.GetAppLang())
		{
			PopState();
		}
		else
		{
			AppMgr.SetLanguage(selectLangId);
			Facade.Instance.dataStoreManager.clearDataStoreVersion("string");
			AppMgr.ShowRestartGame(string.Empty, StringUtil.GetString("setting.tip.saveLanguage"));
		}
	}

	protected override void OnLeave()
	{
		DeleteDataStore("LanguageDataStore");
		PopScreen(10);
	}

	protected override void OnContinued(string prevID)
	{
		SetMenuAndBackground();
	}

	private void SetMenuAndBackground()
	{
		GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
		menuData.AddMenuItem("ok", "sidebar.common.ok", null, OnSave, false, false, false);
		menuData.AddMenuItem("back", "sidebar.common.back", "PopState", null, false, false, false);
		GameState.ActiveState("menu", menuData, true);
		GameState.DisableState("ChatDialoge");
		GameState.ActiveState("Background", "Art/Common/background/common_bg", true);
	}

	private void Close(GameObject obj)
	{
		// Unlike the "back" menu item, which pops this state, the close button switches straight
		// to the "chrome" state.
		GameState.GotoState("chrome", null, false);
	}
}
