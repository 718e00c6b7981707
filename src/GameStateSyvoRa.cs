/*
 * Shows a popup over the previous state with join and sign buttons, policy and terms links, and a
 * reward list. The reward list is bound to the "wbReward" entry of the "globalinfo" data store. A
 * click-catching mask and the popup share screen group 18, and OnLeave clears the whole group.
 * Join and sign both switch to "SyvoRaJoinSign", passing "join" or "sign" as the entry data.
 */
using FC;
using FC.DS;
using FC.State;
using FC.UI;
using UnityEngine;

class GameStateSyvoRa : GameState
{
	public const string StateName = "SyvoRa";

	public override string id
	{
		get
		{
			return StateName;
		}
	}

	/// <summary>
	/// Returning false keeps the previous state's screens visible beneath the popup.
	/// </summary>
	public override bool HidePrevious
	{
		get { return false; }
	}

	protected override void OnEnter(object data)
	{
		UIScreen uiscreen = CreateScreen(StateName);

		UINode join = uiscreen.GetUINode("ID_Button_Join");
		UIEventListener.Get(join.gameObject).onClick = OnJoin;

		UINode sign = uiscreen.GetUINode("ID_Button_Sign");
		UIEventListener.Get(sign.gameObject).onClick = OnSign;

		UINode close = uiscreen.GetUINode("ID_Close");
		UIEventListener.Get(close.gameObject).onClick = OnClose;

		UINode policy = uiscreen.GetUINode("ID_btn_policy");
		UIEventListener.Get(policy.gameObject).onClick = OnPolicyClick;

		UINode use = uiscreen.GetUINode("ID_btn_use");
		UIEventListener.Get(use.gameObject).onClick = OnTermClick;

		// The "[u]{0}[-]" format wraps the localized text in underline markup.
		fixHardCodeStr(uiscreen, "ID_text_policy", "setting.privacypolicy", "[u]{0}[-]");
		fixHardCodeStr(uiscreen, "ID_text_term", "setting.link.termofservice", "[u]{0}[-]");

		// Logs the whole "globalinfo" store, read through the empty key.
		FC.Debug.Log(GameState.GetDataStore("globalinfo").GetValue(string.Empty).ToString());

		UINode reward = uiscreen.GetUINode("ID_Rewards");
		CommonItemListDataLink.Link(reward, "globalinfo", "wbReward", false);

		// The mask is pushed before the popup, so it sits beneath it in group 18.
		UIScreen mask = CreateScreen("ScreenMask");
		mask.click = true;
		PushScreen(mask, 18);

		PushScreen(uiscreen, 18);
	}

	protected override void OnLeave()
	{
		ClearScreenGroup(18);
	}

	private void OnJoin(GameObject obj)
	{
		GameState.GotoState("SyvoRaJoinSign", "join", false);
	}

	private void OnSign(GameObject obj)
	{
		GameState.GotoState("SyvoRaJoinSign", "sign", false);
	}

	private void OnClose(GameObject obj)
	{
		PopState();
	}

	private void OnPolicyClick(GameObject go)
	{
		Application.OpenURL("http://www.play-portal.example/privacy-policy");
	}

	private void OnTermClick(GameObject go)
	{
		Application.OpenURL("http://www.play-portal.example/terms-of-use");
	}

	/// <summary>
	/// The default "{0}" format leaves the localized string unchanged.
	/// </summary>
	private void fixHardCodeStr(UIScreen root, string nodePath, string keyStr, string format = "{0}")
	{
		UILabel label = root.GetUINode(nodePath) as UILabel;
		string str = StringUtil.GetString(keyStr);
		str = string.Format(format, str);
		label.SetData(str);
	}
}
