/*
 * Opens a dialog that buys guild gold with gems on top of the previous state, without hiding it.
 * On entry it reads the guild data passed in, shows the gem price, and wires the close and add
 * buttons. It pushes a mask screen and then the dialog screen. The add button first checks the
 * player's gems and then the guild's gold cap. Only if both pass does it send the "buyGuildGold"
 * request, and the reply to that request closes the state.
 */
using System;
using FC;
using FC.Net;
using FC.State;
using FC.UI;

class GameStateGuildAddGold : GameState
{
	public const string StateName = "GuildAddGold";
	public override string id { get { return StateName; } }
	public override bool HidePrevious {get {return false;}}
	
	GuildInfo guildInfo;
	
	UILabel gemsNumLabel;
	UILabel descTip;
	
	int priceInGems;
	
	UIScreen backMaskScreen;
	
	override public void Initialize()
	{
	}
	
	override public void Dispose()
	{
		base.Dispose();
	}
	
	override protected void OnEnter(System.Object data)
	{
		guildInfo = data as GuildInfo;
		// If the data is not a GuildInfo, nothing is created or pushed and the state stays empty.
		if (guildInfo == null)
		{
			return;
		}
		
		UIScreen screen = CreateScreen(StateName);

		gemsNumLabel = screen.GetUINode("GemNum") as UILabel;
		// This is integer division that truncates. For example, a fixed rate of 1000 and a price
		// of 10 give 100 gems. A price of 0 throws DivideByZeroException.
		priceInGems = guildInfo.guildGoldFixedRate / guildInfo.guildGoldPrice;
		gemsNumLabel.SetData(priceInGems.ToString());

		descTip = screen.GetUINode("TipDesc") as UILabel;
		string desc = StringUtil.GetString("guid.main.mp.addGold");
		descTip.SetData(desc);

		UINode closeBtnNode = screen.GetUINode("CloseBtn");
		var closeListener = UIEventListener.Get(closeBtnNode.gameObject);
		closeListener.onClick = OnClickCloseBtn;

		UINode addBtnNode = screen.GetUINode("AddGoldBtn");
		var addListener = UIEventListener.Get(addBtnNode.gameObject);
		addListener.onClick = OnAddGold;

		// The mask screen is pushed before the dialog screen.
		ShowMask(true);
		
		PushScreen(screen);
	}
	
	override protected void OnLeave()
	{
		ClearScreensCreated();
	}
	
	override public bool OnNetEvent(string id, Newtonsoft.Json.Linq.JToken data)
	{
		switch (id)
		{
		// A reply to the purchase closes the dialog; both paths report the event as unhandled.
		case "buyGuildGold":
			PopState();
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// true creates and pushes a new mask screen; false removes the screen named "ScreenMask".
	/// </summary>
	void ShowMask(bool show)
	{
		if (show)
		{
			backMaskScreen = CreateScreen("ScreenMask");	
			PushScreen(backMaskScreen);
		}
		else
		{
			RemoveScreen("ScreenMask");
		}
	}
	
	void OnClickCloseBtn(UnityEngine.GameObject obj)
	{
		PopState();
	}
	
	void OnAddGold(UnityEngine.GameObject obj)
	{
		// Checked in order: too few gems leads to payment, otherwise a full cap leads to a
		// warning. For example, gold 900 plus a rate of 200 is more than a max of 1000, so the
		// warning is shown.
		if (PlayerInfoUtil.gems < priceInGems) {
			PopState();
			Module.Goto("payment");
		} else if (guildInfo.guildGold + guildInfo.guildGoldFixedRate > guildInfo.maxGuildGold) {
			string text = StringUtil.GetString("guild.main.addgold.warning");
			ConfirmDialogeData data = new ConfirmDialogeData(text, string.Empty,
				ConfirmDialogeData.ButtonFlag.OK, null);
			PushState("confirmDialoge", data);
		} else {
			FC.Net.Request request = GetRequest("buyGuildGold");
			if (request != null)
			{
				SendRequest(request);
			}
		}
	}
}
