/*
 * Binds one summon (gacha) entry from a JSON data store to its UI node and handles its buttons.
 * OnDataChanged reads the entry at dataPath_ and fills the stars, cost, name, art and the optional
 * tier block. It also records three fields that the click handlers read later: m_isEnough,
 * icontype and tierid. The summon button carries the DataStore as its listener parameter, so
 * OnClickSummonButton rereads the same entry. From there it either emits Event_SummonButtonClick
 * with the gachaId or sends the player to payment, an item purchase prompt or a notice, based on
 * the state left by the last OnDataChanged call.
 */
using UnityEngine;
using FC;
using FC.UI;
using FC.DS;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;

public class DataLinkSummonItem : UIDataLink {

	/// <summary>
	/// OnDataChanged appends "Gacha_" and the entry's pic value to this prefix to build the image
	/// path passed to GameStateMiniGame.LoadImage.
	/// </summary>
	public const string EventCenterOTAPath = "ArtOTA/Summon/";
    public const string Event_SummonButtonClick = "SummonButtonClick";
    
    /// <summary>
    /// Set only by OnDataChanged from the cost tokens; OnClickSummonButton uses it to choose
    /// between emitting the summon event and routing the player to get more currency.
    /// </summary>
    bool m_isEnough ;
	/// <summary>
	/// Icon key of the cost shown on this item; OnClickSummonButton splits it on '.' and recognizes
	/// forms like "Item.4" and "Resource.fp".
	/// </summary>
	string icontype;
	/// <summary>
	/// Set only when the tier block is shown; OnClickDetail parses it as an int.
	/// </summary>
	string tierid;
	private UINode rootNode;
	public override void OnDataChanged ( DataStore ds )
	{
		JObject data = ds.GetValue ( dataPath_ ) as JObject;
		if ( data == null )
			return;

		// Kept in rootNode so OnClickSummonButton can later read the number shown on the ID_Cost
		// label.
		UINode tmp = GetComponent<UINode>();
		rootNode = tmp;
		UINode stack = tmp.GetUINode ("tireitemclick");
		UIEventListener.Get (stack.gameObject).onClick = OnClickDetail;

		string type = data.Value<string>("gachaId");
		
		int stars = data.Value<int>("stars");
		UIGrid starsNode = tmp.GetUINode("ID_Stars") as UIGrid;
		// A negative stars value still shows that many stars and its sign only picks the
		// description key, e.g. -3 gives three stars with gacha.starsDesc2.
		starsNode.count = Mathf.Abs(stars);
			
		UINode starDesp = tmp.GetUINode("ID_StarDesp");
		if(stars > 0)
		{		
			starDesp.SetData(StringUtil.GetString("gacha.starsDesc"));
		}
		else
		{
			starDesp.SetData(StringUtil.GetString("gacha.starsDesc2"));
		}

		UINode doSummon = tmp.GetUINode ( "Do_Summon" );
		UIEventListener.Get(doSummon.gameObject).onClick = OnClickSummonButton;
		// The DataStore is stored on the listener so the click handler rereads the current entry
		// at click time.
		UIEventListener.Get(doSummon.gameObject).parameter = ds;
		JArray costsArr = data["cost"] as JArray;
		// maxGachaTime caps how many purchases may be counted across all cost tokens together.
		int count = (int)data["maxGachaTime"];
		int isRetail = (int)data["isRetail"];
		List<KeyValuePair<string, int>> canPurchaseIconAndCount = new List<KeyValuePair<string, int>>();
		List<KeyValuePair<string, int>> costIconAndValue = new List<KeyValuePair<string, int>>();
		m_isEnough = false;
		// Both branches build the same two lists: costIconAndValue holds only the first cost
		// token, and canPurchaseIconAndCount holds each token for which CanPurchase reports more
		// than zero, capped so the counted purchases never sum past maxGachaTime. The branches
		// differ in the cost shown and in what counts as enough.
		if (isRetail == 0)
 
		{//等额
			int canPurchaseCount = 0;
			for (int i = 0; i < costsArr.Count; ++i)
			{
	
				JToken token = costsArr[i];
				if (i == 0)
				{
					string typeIcon = PropertyUtil.GetPurchaseIcon(token);
					// Non-retail shows the full cost, per-summon count times maxGachaTime, e.g. 10
					// summons at 5 each gives 50.
					costIconAndValue.Add(new KeyValuePair<string, int>(typeIcon, count * token.Value<int>("count")));
				}
				
				int purchaseCount = PropertyUtil.CanPurchase(token);
				if (purchaseCount > 0)
				{				
					// Cap example: maxGachaTime 10, first token payable 6 times, second 8 times;
					// the second is cut to 4, so the total is exactly 10.
					if (canPurchaseCount + purchaseCount > count)
						purchaseCount = count - canPurchaseCount;
					
					canPurchaseCount += purchaseCount;
						
					string typeIcon = PropertyUtil.GetPurchaseIcon(token);
					
					canPurchaseIconAndCount.Add(new KeyValuePair<string, int>(typeIcon, purchaseCount * token.Value<int>("count")));
				}
				
			}
			
			// Non-retail is enough only when the capped total reaches maxGachaTime; 6 + 3 = 9 of
			// 10 stays not enough.
			if(canPurchaseCount >= count)
			{
				m_isEnough = true;
			}
		}else {//零售
			int canPurchaseCount = 0;
			for (int i = 0; i < costsArr.Count; ++i) {
				
				JToken token = costsArr[i];
				if (i == 0)
				{
					string typeIcon = PropertyUtil.GetPurchaseIcon(token);
					// Retail shows a single summon's cost rather than a multiplied total.
					costIconAndValue.Add(new KeyValuePair<string, int>(typeIcon, token.Value<int>("count")));
				}
				
				int purchaseCount = PropertyUtil.CanPurchase(token);
				if (purchaseCount > 0)
				{				
					if (canPurchaseCount + purchaseCount > count)
						purchaseCount = count - canPurchaseCount;
					
					canPurchaseCount += purchaseCount;
					
					string typeIcon = PropertyUtil.GetPurchaseIcon(token);
					
					canPurchaseIconAndCount.Add(new KeyValuePair<string, int>(typeIcon, purchaseCount * token.Value<int>("count")));
				}
				
			}
			
			// Retail is enough as soon as any token can be paid at least once.
			if(canPurchaseCount > 0)
			{
				m_isEnough = true;
			}
		}
	
		// When something is payable, the icon comes from the first payable token, and its capped
		// total is shown in white if enough; otherwise the first cost token's amount is shown in
		// red. With nothing payable, the first cost token supplies both icon and red amount, and
		// an empty cost array leaves icon, label and icontype unchanged.
		if (canPurchaseIconAndCount.Count > 0)
		{
			icontype = canPurchaseIconAndCount[0].Key;
			((UIReference)tmp.GetUINode ( "ID_ResIcon" )).refObject.SetData(canPurchaseIconAndCount[0].Key);
			UINode costNode = tmp.GetUINode ( "ID_Cost" );
			if (m_isEnough)
			{
				costNode.SetData(canPurchaseIconAndCount[0].Value);
				costNode.color = Color.white;
			}
			else {
				costNode.SetData(costIconAndValue[0].Value);
				costNode.color = Color.red;
			}
		}
		else if (costIconAndValue.Count > 0) {
			icontype = costIconAndValue[0].Key;
			((UIReference)tmp.GetUINode ( "ID_ResIcon" )).refObject.SetData(costIconAndValue[0].Key);
			UINode costNode = tmp.GetUINode ( "ID_Cost" );
			costNode.SetData(costIconAndValue[0].Value);
			costNode.color = Color.red;
		}


		UINode desp = tmp.GetUINode ( "ID_Desc" );
		UINode name = tmp.GetUINode ( "ID_Name" );
		UINode icon = tmp.GetUINode ("ID_TexGacha");
		UISpriteAtlas SpriteIcon = tmp.GetUINode ("ID_ICON") as UISpriteAtlas;
		// Gacha ids "1" to "3" use a built-in sprite and localized text keyed by the id; any other
		// id loads downloaded art named by pic and takes name and description straight from the
		// entry.
		if ( type == "1" || type == "2" || type == "3" )
		{
			SpriteIcon.gameObject.SetActive(true);
			icon.gameObject.SetActive(false);
			desp.SetData ( StringUtil.GetString ( "gacha.desc." + type ) );
			name.SetData ( StringUtil.GetString ( "gacha.name." + type ) );
			SpriteIcon.gameObject.SetActive(true);
			SpriteIcon.spriteName = "Gacha_"+type;
		}
		else {

			string icontex = data.Value<string>("pic");
			icon.gameObject.SetActive(true);
			GameStateMiniGame.LoadImage(EventCenterOTAPath+"Gacha_"+icontex, icon);

			SpriteIcon.gameObject.SetActive(false);

			string desp_str = data.Value<string>("desc");
			desp.SetData(desp_str);
			string name_str = data.Value<string>("name");
			name.SetData(name_str);
		}

		string ret = data.Value<string>("isTireSommon");
		bool b_ret = false;
		// TryParse accepts true or false in any letter case; a missing or other value leaves b_ret
		// false, which hides the tier block.
		bool.TryParse(ret,out b_ret);
		UINode TierClick = tmp.GetUINode("TierClick");
		UINode TierReward = tmp.GetUINode("TierReward");
		if(b_ret)
		{
			tierid = data.Value<string>("tierId");		
			TierClick.gameObject.SetActive(true);	
			TierReward.gameObject.SetActive(true);
			
			UINode tier_header = tmp.GetUINode("tier_header");
			string tier_header_str = data.Value<string>("tierStr");
			tier_header.SetData(tier_header_str);

			UINode tier_red_banner = tmp.GetUINode("tier_red_banner");
			string tier_red_banner_str = data.Value<string>("tierCardName");
			tier_red_banner.SetData(tier_red_banner_str);

			UINode tier_Multiplier = tmp.GetUINode("tier_Multiplier");
			string tier_Multiplier_str = data.Value<string>("tierDropRateStrUp");
			// The drop-rate text gets an x prefix, e.g. "2" shows as x2.
			tier_Multiplier.SetData("x"+tier_Multiplier_str);

			int rewardsCount = 0;
			JArray rewardsArr = data.Value<JArray>("tierRewards");
			if (rewardsArr != null)
			{
				rewardsCount = rewardsArr.Count;
			}

			UINode rewardPanel = tmp.GetUINode("rewardpanel");
			UINode tipPanel = tmp.GetUINode("Extra_Rewards_Tip");
			UIGrid gried = tmp.GetUINode("awardgrid") as UIGrid;
			if (rewardsCount > 0)
			{
				rewardPanel.gameObject.SetActive(true);
				tipPanel.gameObject.SetActive(true);
				// The reward grid binds to the tierRewards child of this entry's own path in the
				// same store, and taps on its items open the card profile.
				CommonItemListDataLink link = CommonItemListDataLink.Link(gried, base.dataStoreID, base.dataPath + ".tierRewards", true);
				link.ItemClickFunction = new FC.Action<int, DeckItemVO>(OnRewardClick);
			}
			else {
				rewardPanel.gameObject.SetActive(false);
				tipPanel.gameObject.SetActive(false);
			}
					
			UITimer timer = tmp.GetUINode("tier_countDown") as UITimer;
			float timestr = data.Value<float>("tierCountDown");
			// A zero, negative or missing countdown hides the timer.
			if ( timestr > 0f )
			{
				timer.gameObject.SetActive(true);
				timer.SetTimer(timestr);
			}
			else {
				timer.gameObject.SetActive(false);
			}
		}
		else {
			TierClick.gameObject.SetActive(false);	
			TierReward.gameObject.SetActive(false);		
		}

	}

	void OnClickSummonButton ( GameObject obj ) {
		DataStore ds = UIEventListener.Get(obj).parameter as DataStore;
		if (ds == null)
			return;
		JObject data = ds.GetValue(dataPath_) as JObject;
		if ( data == null )
			return;

		// m_isEnough is not recomputed here; it reflects the last OnDataChanged.
		if (!m_isEnough){

			JArray costsArr = data["cost"] as JArray;
			bool bUseGems = false;
			for (int i = 0; i < costsArr.Count; ++i)
			{
				JToken token = costsArr[i];
				if (PropertyUtil.IsGems(token)) //resource.gems
				{
					bUseGems = true;
					break;
				}
			}

			// Any gems token in the cost sends the player to payment, whatever icontype holds.
			if (bUseGems){///是否能支付

				Module.Goto("payment",null);
			}else {
				// Splitting gives kind and id, e.g. "Item.4" gives Item and 4; other item ids and
				// other resource kinds fall through with no action.
				string[] icontype1 = icontype.Split('.');
				string out_str = string.Empty;
				if (icontype1[0] == "Item") {
					if (icontype1[1] == "4") {
						// The needed count is the cost label minus what the player holds, floored
						// at zero: label 10 with 3 held gives 7. It stays 1 if the root node or
						// label is missing, but becomes 0 when the label text is not a whole
						// number, since TryParse writes 0 on failure.
						int nNeedCount = 1;
						if (null != rootNode)
						{
							UILabel cost = rootNode.GetUINode ( "ID_Cost" ) as UILabel;
							if (null != cost && int.TryParse(cost.text,out nNeedCount)){
								int nHaveCount = PropertyUtil.GetItemCount(4);
								nNeedCount = nNeedCount - nHaveCount;
								nNeedCount = nNeedCount < 0?0:nNeedCount;
							}
						}

						UseItemConfirmingData confirmingData = new UseItemConfirmingData(4, "",nNeedCount,false,
						(yes)=>{//弹出购买召唤石的确认框
							if(false == yes){
								return;
							}
							
							FC.Net.Request req = Facade.Instance.GetRequest("itemBuy");
							req.AddData("itemId", 4);
							req.AddData("itemCount", nNeedCount);
							
							Facade.Instance.SendRequest(req);
						},UseItemConfirmingData.UserItemType.NormalType);
						
						Facade.Instance.stateManager.PushState("UserItemPrompt", confirmingData);
						
					}
				}else if (icontype1[0] == "Resource" && icontype1[1] == "fp") {
					// For friend points only a single OK notice is pushed, with no purchase path.
					out_str = StringUtil.GetString("playerInfo.friendPoint.confirmation");
					
					ConfirmDialogeData confirmDialogeData = new ConfirmDialogeData(out_str
                        , string.Empty
                        , ConfirmDialogeData.ButtonFlag.OK
                        , null, false, 0);
					Facade.Instance.stateManager.PushState("confirmDialoge", confirmDialogeData);					
				}				
			}
		}
		else {
			string gachaid = data.Value<string>("gachaId");
			// Listeners of Event_SummonButtonClick receive this entry's gachaId.
			actions.Emit<string> ( Event_SummonButtonClick, gachaid );
		}
	}

	/// <summary>
	/// Opens the card profile for a tapped tier reward; taps that carry no DeckItemVO are ignored.
	/// </summary>
	private void OnRewardClick(int index, DeckItemVO vo)
	{
		if (vo != null)
		{
			CardProfileData cardData = new CardProfileData();
			cardData.item = vo;
			Facade.Instance.stateManager.PushState("CardProfile",cardData );
		}
	}

	/// <summary>
	/// tierid falls back to 0 when it is null or not numeric, and the result becomes the event
	/// center's selected id before the request is sent.
	/// </summary>
	private void OnClickDetail(GameObject obj)
	{
		int tireid = 0;
		int.TryParse(tierid,out tireid);
		GameStateEventCenter.SelectID = tireid;
		GameStateEventCenter.ReqEventCenter(true,true,true);
	}
}
