/*
 * Shows one guild shop entry: icon, name, description, price, remaining purchases, an optional
 * restock countdown, and a quantity picker. OnDataChanged binds a GuildShopItem, fills every label
 * through setUIContent, and wires the buy, plus and minus buttons. The plus and minus handlers
 * keep the chosen quantity between 1 and the remaining chances and show the total price. Buying
 * emits an event with the item and quantity, and the owner then calls UpdateUI with the new
 * counts. While the countdown runs, Update ticks it down once per accumulated second until it
 * reaches zero.
 */
using UnityEngine;

using FC;
using FC.UI;

public class GuildShopItemDataLink : UIDataLink {

	/// <summary>
	/// Event name emitted with the bound item and chosen quantity when the buy button is pressed.
	/// </summary>
	public const string Event_ClickGuildItemBuy = "EventClickGuildItemBuy";

	GuildShopItem itemData;
	/// <summary>
	/// Seconds left on the countdown, copied from the item and decremented by Update.
	/// </summary>
	int _remainTime;
	/// <summary>
	/// Fractional time carried between frames until a full second has passed.
	/// </summary>
	float _deltaTime;
	UILabel buyCountLabel;
	UILabel curItemNumLabel;
	UILabel AvaliableNum;
	UILabel hourLabel;
	UILabel minuteLabel;
	UILabel secondLabel;
	UIButtonSliced buyBtn;
	UILabel mightPrice;
	/// <summary>
	/// Quantity to buy, always reset to 1 when data is bound or UpdateUI runs.
	/// </summary>
	int _curBuyItemCount = 1;
	int _itemId = -1;

	/// <summary>
	/// Turns the per-frame countdown on or off; it is cleared when the player is not in the guild
	/// and when the countdown ends.
	/// </summary>
	bool bNeedUpdate = true;
	
	public override void OnDataChanged (System.Object data){
		itemData = data as GuildShopItem;
		// Data of another type leaves the previous binding and labels unchanged.
		if (itemData == null){
			return;
		}
		_itemId = itemData.itemId;
		_remainTime = itemData.remainTime;
		UINode root = GetComponent<UINode>();
		if (root == null){
			return;
		}
		setUIContent (root);
		buyBtn = root.GetUINode ("BuyItemBtn") as UIButtonSliced;
		// Outside the guild the buy button's click is turned off and the countdown does not run;
		// inside, click is on and the countdown runs.
		if (itemData.bIsInGuild) {
			disableBuyBtn(false);
			bNeedUpdate = true;
		} else {
			disableBuyBtn (true);
			bNeedUpdate = false;
		}
		UIEventListener.Get(buyBtn.gameObject).onClick = onBuyItems;
		// Applied after disableBuyBtn, so an item with no chances left shows the pressed slice
		// whatever the guild state.
		if (itemData.remainChances == 0){
			buyBtn.slicedData = buyBtn.pressSliceData;
		}else{
			buyBtn.slicedData = buyBtn.normalSliceData;
		}
		UINode plusBtn = root.GetUINode("Amount_Plus_Button");
		UIEventListener.Get(plusBtn.gameObject).onClick = onPlusBtnClick;
		UINode minusBtn = root.GetUINode("Amount_Minus_Button");
		UIEventListener.Get(minusBtn.gameObject).onClick = onMinusBtnClick;
		fixHardCodeStr (root, "AvaliableLabel", "guild.guildshop.avaliable");
		fixHardCodeStr (root, "MaxAvalLabel", "guild.guildshop.maxAvaliable");
		fixHardCodeStr (root, "Item_YouHave", "item.youHave");
	}
	
	/// <summary>
	/// Sets the label at nodePath to the localised text for keyStr.
	/// </summary>
	void fixHardCodeStr(UINode root, string nodePath, string keyStr){
		UILabel node = root.GetUINode (nodePath) as UILabel;
		string str = StringUtil.GetString (keyStr);
		node.SetData (str);
	}

	void setUIContent(UINode root){
		hourLabel = root.GetUINode ("HourValue") as UILabel;
		minuteLabel = root.GetUINode ("MinuteValue") as UILabel;
		secondLabel = root.GetUINode ("SecondValue") as UILabel;
		buyCountLabel = root.GetUINode("buyItemCount") as UILabel;
		mightPrice = root.GetUINode("ItemPrice") as UILabel;
		mightPrice.SetData(itemData.mightPrice);
		AvaliableNum = root.GetUINode("AvaliableNum") as UILabel;
		AvaliableNum.SetData (itemData.remainChances);
		// The quantity starts at 1, and the price label shows the single-unit price.
		_curBuyItemCount = 1;
		buyCountLabel.SetData (1);
		// Non-normal items hide the maximum count and the countdown panel; HandleClick also
		// ignores them.
		if (!itemData.bIsNormal){
			UINode maxAvlLabel = root.GetUINode("MaxAvalLabel");
			maxAvlLabel.gameObject.SetActive(false);
			UINode maxAvlNum = root.GetUINode("MaxAvaliableNum");
			maxAvlNum.gameObject.SetActive(false);
			UINode time = root.GetUINode("TimePanel");
			time.gameObject.SetActive(false);
		}else{
			UINode maxAvlLabel = root.GetUINode("MaxAvalLabel");
			maxAvlLabel.gameObject.SetActive(true);
			UILabel maxAvlNum = root.GetUINode("MaxAvaliableNum") as UILabel;
			maxAvlNum.gameObject.SetActive(true);
			maxAvlNum.SetData(itemData.maxChances);
			UINode time = root.GetUINode("TimePanel");
			time.gameObject.SetActive (true);
		}
		UIReference itemIcon = root.GetUINode ("ItemIcon") as UIReference;
		UINode itemIconRef = itemIcon.refObject;
		UIReference cardIcon = root.GetUINode("CardIcon") as UIReference;
		UINode cardIconRef = cardIcon.refObject;
		UINode youNode = root.GetUINode("Item_YouHave");
		curItemNumLabel = root.GetUINode("CurItemNum") as UILabel;
		// Cards show a portrait, take their name from the card id and their description from the
		// card's skill, and hide the owned count. Other items use item-id keys and show how many
		// the player has.
		if (itemData.isCard == 1){
			itemIcon.gameObject.SetActive(false);
			cardIcon.gameObject.SetActive(true);
			UIDataLinkPortrait.Link(cardIconRef, string.Empty, string.Empty, itemData.itemId);
			youNode.gameObject.SetActive(false);
			curItemNumLabel.gameObject.SetActive(false);
			DeckItemVO vo = GDSUtil.GetCard(itemData.itemId.ToString());
			if (vo != null){
				UILabel cardName = root.GetUINode("ItemName") as UILabel;
				string str = StringUtil.GetString("card.name."+vo.id);
				cardName.SetData(str);
				UILabel cardDesc = root.GetUINode("ItemDesc") as UILabel;
				string skillStr = StringUtil.GetString("skill.desc."+vo.skillId);
				cardDesc.SetData(skillStr);
			}

		}else{
			itemIcon.gameObject.SetActive(true);
			cardIcon.gameObject.SetActive(false);

			CommonItemDataLink.SetItemID(itemIcon, itemData.itemId, false, 1);
			youNode.gameObject.SetActive(true);
			curItemNumLabel.gameObject.SetActive(true);
			curItemNumLabel.SetData(itemData.itemCount);
			UILabel itemName = root.GetUINode("ItemName") as UILabel;
			string itemNameStr = StringUtil.GetString("item.name."+itemData.itemId);
			itemName.SetData(itemNameStr);
			UILabel itemDesc = root.GetUINode("ItemDesc") as UILabel;
			string ItemDescStr = StringUtil.GetString ("item.desc."+itemData.itemId);
			itemDesc.SetData(ItemDescStr);
		}
	
	}

	/// <summary>
	/// Stays -1 until OnDataChanged binds an item.
	/// </summary>
	public int itemId {
		get{ return _itemId;}
	}

	void onMinusBtnClick(GameObject obj){
		// With no chances left, the quantity and price labels stay as they are.
		if (itemData.remainChances == 0){
			return;
		}
		// Quantity never drops below 1; e.g. 3 at price 50 becomes 2 and shows 100.
		if (_curBuyItemCount <= 1){
			_curBuyItemCount = 1;
		}else{
			_curBuyItemCount--;
		}
		buyCountLabel.SetData(_curBuyItemCount.ToString());
		int mPrice = _curBuyItemCount * itemData.mightPrice;
		mightPrice.SetData(mPrice.ToString());

	}

	void onPlusBtnClick(GameObject obj){
		if (itemData.remainChances == 0){
			return;
		}
		// Quantity is capped at the remaining chances; with 2 left, pressing plus at 2 keeps 2.
		if (_curBuyItemCount < itemData.remainChances){
			++_curBuyItemCount;
		}else{
			_curBuyItemCount = itemData.remainChances;
		}
		buyCountLabel.SetData(_curBuyItemCount.ToString());
		int mPrice = _curBuyItemCount * itemData.mightPrice;
		mightPrice.SetData(mPrice.ToString());
	}

	void onBuyItems(GameObject obj){
		// Only emits while chances remain; the owner performs the purchase and reports back
		// through UpdateUI.
		if (this.itemData != null && this.itemData.remainChances > 0) {
			actions.Emit<GuildShopItem, int>(Event_ClickGuildItemBuy, this.itemData, _curBuyItemCount);
		}
	}

	/// <summary>
	/// Called after a purchase with the new owned count and remaining chances; reaching 0 turns off
	/// the buy button's click.
	/// </summary>
	public void UpdateUI(int itemCount, int remainChances){
		_curBuyItemCount = 1;
		buyCountLabel.SetData(_curBuyItemCount.ToString());
		curItemNumLabel.SetData (itemCount);
		itemData.remainChances = remainChances;
		AvaliableNum.SetData (itemData.remainChances);
		if (remainChances == 0){
			buyBtn.slicedData = buyBtn.pressSliceData;
			buyBtn.click = false;
		}
	}

	void Update(){
		if (bNeedUpdate == false) {
			return;		
		}
		_deltaTime += FC.Time.deltaTime;
		// At most one second is consumed per frame and the remainder is kept; e.g. frames of 0.6
		// and 0.6 reach 1.2, tick once, and leave 0.2.
		if (_deltaTime > 1){
			_remainTime--;
			_deltaTime--;
			HandleClick(_remainTime);

		}
	}

	void HandleClick(int time){
		if (itemData == null) {
			return;
		}
		// When the countdown hits zero the labels show 0H, 0M and 0S, the buy button's click is
		// turned on, and updates stop.
		if (itemData.bIsNormal) {
			if (time > 0) {
				SetDownCounting (time);
			} else {
				hourLabel.SetData ("0H");
				minuteLabel.SetData ("0M");
				secondLabel.SetData ("0S");
				disableBuyBtn (false);
				bNeedUpdate = false;
			}
		}
	}

	void disableBuyBtn(bool disable) {
		if (this.buyBtn == null) {
			return;		
		}
		if (disable) {
			this.buyBtn.click = false;
			this.buyBtn.slicedData = this.buyBtn.pressSliceData;
			this.buyBtn.normalSliceData = this.buyBtn.pressSliceData;
		} else {
			this.buyBtn.click = true;
			this.buyBtn.slicedData = this.buyBtn.disableSliceData;
			this.buyBtn.normalSliceData = this.buyBtn.disableSliceData;
		}
	}
		

	void SetDownCounting(int timeLeft) {
		string timeLeftStr = GlobalInfoUtil.ts2HSMWithUnit (timeLeft, ",", false);
		// The formatted time is split on commas and needs at least three parts for hours, minutes
		// and seconds; otherwise the labels keep their previous text.
		string[] strs = timeLeftStr.Split (","[0]);
		if (strs.Length >= 3) {
			hourLabel.SetData (strs[0]);	
			minuteLabel.SetData (strs[1]);	
			secondLabel.SetData (strs [2]);	
		}
	}
}
