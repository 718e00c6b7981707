/*
 * Drives one reward slot in the UI from either a JSON object or an ArenaRewardItemVO. Link finds
 * or adds the component on a node, caches the slot's child nodes through BindControl, records
 * store id and path, and calls Sync. OnDataChanged then branches on the numeric type. It shows an
 * item sprite or a texture fallback, a portrait card, or a resource sprite, plus an "X<count>"
 * label for counts above one. SetItemID fills a slot directly with no data store.
 * CommonItemListDataLink sets mParent and mIndex so that card clicks are reported back to the
 * list.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using FC;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;




public class CommonItemDataLink : UIDataLink
{
    
    /// <summary>
    /// Reward kind read from the data: in OnDataChanged 1 and 5 are items, 2 a card, 3 and 4
    /// resources, and any other value clears the slot.
    /// </summary>
    private int mType;
    /// <summary>
    /// Keeps its previous value when the JSON has neither subType nor subtype, or when the arena
    /// entry's subType is -1.
    /// </summary>
    private int mItemId;
    private int mItemCount;
    
    private UILabel mLabel;
    private UISpriteAtlasGroup mSpriteGroup;
    
    /// <summary>
    /// True only while a recognized type is shown; when OnDataChanged finishes with it false, the
    /// selection ring is hidden.
    /// </summary>
    protected bool mHasValidContent;    
    
    private UIGrid mGrid;
    private UINode mCard;
    private UITexture mOTATexture;
    
    public UINode mCardDetail;
    
    /// <summary>
    /// Card id of a type-2 entry, empty for items; OnClick forwards a click only when this is
    /// non-empty.
    /// </summary>
    private string nCardID;

    public UIDataLinkPortrait PortraitDataLink;

    public CommonItemListDataLink mParent;

    public int mIndex;

    private UINode mRing;

    private UINode mBg;

    /// <summary>
    /// When true, empty data hides the icon entirely instead of showing the placeholder sprite "0";
    /// read and written through showSignWhenNoting.
    /// </summary>
    protected bool mNotShowWhenHasNoting = false;

    public bool showSignWhenNoting
    {
        get { return mNotShowWhenHasNoting; }
        set { mNotShowWhenHasNoting = value; }
    }
    
    /// <summary>
    /// Links with an empty store id and path, then SetItemContent forces type 1 with the given id.
    /// With the default itemcount of 1 no count label appears.
    /// </summary>
    public static void SetItemID(UINode go,int itemId,bool showbk, int itemcount = 1)
    {
        CommonItemDataLink itemDataLink = CommonItemDataLink.Link(go, string.Empty, string.Empty, false);
        itemDataLink.SetItemContent(itemId, itemcount);
        itemDataLink.ShowBg(showbk);
    }

    /// <summary>
    /// Repeats the type-1 branch of OnDataChanged with values passed in rather than read from JSON;
    /// mType is set to 1 just below, so the item branch always runs.
    /// </summary>
    private void SetItemContent(int itemId, int itemcount)
    {
        mHasValidContent = true;
        // Clears the fixed 42 x 73 size that the empty-data path sets and restores unit unified
        // and scale sizes, so a slot reused after being empty loses the placeholder sizing.
        mSpriteGroup.size = new Vector2(0f, 0f);
        mSpriteGroup.unifiedSize = new Vector2(1f, 1f);
        mSpriteGroup.scaleSize = new Vector2(1f, 1f);
        mType = 1;
        mItemCount = itemcount;
        mItemId = itemId;
        mSpriteGroup.gameObject.SetActive(true);
        if (mType == 1 || mType == 5)
        {
            mSpriteGroup.atlasName = "Item";
            int result = mItemId;
            // A positive imgID replaces the id as sprite name: item 1203 with imgID 50 shows
            // sprite "50", while imgID 0 keeps "1203".
            ItemData data = ItemUtil.GetItemData(mItemId);
            if (data != null && data.imgID > 0)
            {
                result = data.imgID;
            }
            // If the Item atlas lacks the sprite, the texture node loads ArtOTA/Item/<id> instead;
            // only one of the two nodes is left active.
            if (mSpriteGroup.HasSprite(result.ToString()))
            {
                mSpriteGroup.gameObject.SetActive(true);
                mOTATexture.gameObject.SetActive(false);
                mSpriteGroup.spriteName = result.ToString();
            }
            else
            {
                mSpriteGroup.gameObject.SetActive(false);
                mOTATexture.gameObject.SetActive(true);
                mOTATexture.SetOTAData("ArtOTA/Item/" + result.ToString(), string.Empty);
            }
            // Counts of 0 or 1 leave the label empty; a count of 3 shows "X3".
            if (mItemCount > 1)
            {
                mLabel.text = "X" + mItemCount.ToString();
            }
            else
            {
                mLabel.text = string.Empty;
            }
            mGrid.gameObject.SetActive(false);
            // The itemcard child may be absent from the prefab, so it is checked before use.
            if(mCard != null)
				mCard.gameObject.SetActive(false);
            nCardID = string.Empty;
        }
    }
    
    /// <summary>
    /// Reuses an existing component on the node, so linking the same node again rebinds it rather
    /// than adding a second one. Children are bound and store id and path are set before Sync,
    /// which runs last.
    /// </summary>
    public static CommonItemDataLink Link(UINode go, string dsID, string path, bool click = false)
    {
        CommonItemDataLink uiDataLink = go.GetComponent<CommonItemDataLink>();
        if (uiDataLink == null)
        {
            uiDataLink = go.gameObject.AddComponent<CommonItemDataLink>();
        }
        uiDataLink.dataStoreID = dsID;
        uiDataLink.dataPath = path;
        // Bound before Sync because OnDataChanged writes to these nodes, mostly without null
        // checks.
        uiDataLink.BindControl(go);
        go.click = click;
        uiDataLink.Sync();
        return uiDataLink;
    }

    /// <summary>
    /// Looks children up by fixed names; each "as" cast yields null if the child carries a
    /// different component type.
    /// </summary>
    public void BindControl(UINode go)
    {
        this.mSpriteGroup = go.GetUINode("itemParent") as UISpriteAtlasGroup;
        this.mLabel = go.GetUINode("itemNum") as UILabel;
        this.mGrid = go.GetUINode("itemStar") as UIGrid;
        this.mCard = go.GetUINode("itemcard");
        this.mCardDetail = go.GetUINode("Card");
        this.mRing = go.GetUINode("itemselect");
        this.mBg = go.GetUINode("itembg");
        this.mOTATexture = go.GetUINode("itemOTATexture") as UITexture;
    }

    /// <summary>
    /// Branches on the runtime type of data. A JObject runs the branches below, an
    /// ArenaRewardItemVO goes to setArenaRewardData, and anything else, null included, shows the
    /// empty state. Exceptions are logged and not rethrown, so a throwing entry can leave the slot
    /// partly updated.
    /// </summary>
    public override void OnDataChanged(object data)
    {
        try
        {
            JObject item = data as JObject;
            if (null == item)
            {
                ArenaRewardItemVO a_item = data as ArenaRewardItemVO;
                if (null == a_item)
                {
                    //不显示或显示占位符钻石
                    if (mNotShowWhenHasNoting)
                    {
                        mSpriteGroup.gameObject.SetActive(false);
                        mOTATexture.gameObject.SetActive(false);
                    }
                    else //显示占位钻石
                    {
                        mSpriteGroup.gameObject.SetActive(true);
                        mSpriteGroup.atlasName = "Item";
                        mSpriteGroup.spriteName = "0";
                        mOTATexture.gameObject.SetActive(false);
                    }
                   
                    // Applied in both empty cases, whether the placeholder is shown or hidden.
                    mSpriteGroup.size = new Vector2(42f, 73f);
                    mSpriteGroup.unifiedSize = new Vector2(0f, 0f);
                    
                    mLabel.text = string.Empty;
                    mGrid.gameObject.SetActive(false);
                    if(mCard != null)
						mCard.gameObject.SetActive(false);
                    // The return skips the ring check at the end of the method, so for empty data
                    // the ring keeps whatever state it had.
                    mHasValidContent = false;
                    return;
                }
                else
                {
                    setArenaRewardData(a_item);
                    return;
                }
                
            }

            mHasValidContent = true;
            mSpriteGroup.size = new Vector2(0f, 0f);
            mSpriteGroup.unifiedSize = new Vector2(1f, 1f);
            mSpriteGroup.scaleSize = new Vector2(1f, 1f);
            mType = item.Value<int>("type");
            // Both spellings are accepted; subType wins when both keys are present.
            if (item.SelectToken("subType") != null)
            {
                mItemId = item.Value<int>("subType");
            }
            else if (item.SelectToken("subtype") != null)
            {
                mItemId = item.Value<int>("subtype");
            }
            mItemCount = item.Value<int>("count");
         
            mSpriteGroup.gameObject.SetActive(true);
            // Types 1 and 5 are drawn exactly as in SetItemContent, with the imgID and texture
            // fallback.
            if (mType == 1 || mType == 5)
            {
                mSpriteGroup.atlasName = "Item";
                int result = mItemId;
                ItemData itemData = ItemUtil.GetItemData(mItemId);
                if (itemData != null && itemData.imgID > 0)
                {
                    result = itemData.imgID;
                }
                if (mSpriteGroup.HasSprite(result.ToString()))
                {
                    mSpriteGroup.gameObject.SetActive(true);
                    mOTATexture.gameObject.SetActive(false);
                    mSpriteGroup.spriteName = result.ToString();
                }
                else
                {
                    mSpriteGroup.gameObject.SetActive(false);
                    mOTATexture.gameObject.SetActive(true);
                    mOTATexture.SetOTAData("ArtOTA/Item/" + result.ToString(), string.Empty);
                }
                if (mItemCount > 1)
                {
                    mLabel.text = "X" + mItemCount.ToString();
                }
                else
                {
                    mLabel.text = string.Empty;
                }
                mGrid.gameObject.SetActive(false);
                if(mCard != null)
			        mCard.gameObject.SetActive(false);
                nCardID = string.Empty;
            }
            else if (mType == 2)
            {
                mSpriteGroup.gameObject.SetActive(false);
                mOTATexture.gameObject.SetActive(false);
                mGrid.gameObject.SetActive(false);
                mLabel.text = string.Empty;
                // With an extra object, the portrait binds to the same store at <path>.extra with
                // -1 as the last argument. Without one, a giftGid key binds it with no store and
                // the entry's own id.
                JToken sub_token = item.SelectToken("extra");
                if (sub_token != null)
                {
                    nCardID = (string)sub_token.Value<string>("id");
                    if (mCard != null)
                    {
                        mCard.gameObject.SetActive(true);
                        PortraitDataLink = UIDataLinkPortrait.Link(mCard, dataStoreID, dataPath + ".extra", -1);
                    }
                }
                else
                {
                    JToken gift_token = item.SelectToken("giftGid");
                    if (gift_token != null && mCard != null)
                    {
                        mCard.gameObject.SetActive(true);
                        PortraitDataLink = UIDataLinkPortrait.Link(mCard, "", "", item.Value<int>("id"));
                    }
                }
                if (mCardDetail != null)
                {
                    // Turns off clicks on the card-detail node for card entries.
                    mCardDetail.click = false;
                }
                if (mItemCount > 1)
                {
                    mLabel.text = "X" + mItemCount.ToString();
                }
                else
                {
                    mLabel.text = string.Empty;
                }
            }
            else if (mType == 3 || mType == 4)
            {
                mOTATexture.gameObject.SetActive(false);
                mSpriteGroup.gameObject.SetActive(true);
                // GetResourceNameByID picks the sprite from both mType and mItemId and returns an
                // empty name for unknown pairs.
                mSpriteGroup.atlasName = "Resource";
                mSpriteGroup.spriteName = GetResourceNameByID(mItemId);
                mGrid.gameObject.SetActive(false);
                if(mCard != null)
			        mCard.gameObject.SetActive(false);
                if (mItemCount > 1)
                {
                    mLabel.text = "X" + mItemCount.ToString();
                }
                else
                {
                    mLabel.text = string.Empty;
                }
            }
            else
            {
                // Unknown types hide every part of the slot and mark it empty.
                mSpriteGroup.gameObject.SetActive(false);
                mOTATexture.gameObject.SetActive(false);
                mGrid.gameObject.SetActive(false);
                mLabel.text = string.Empty;
                if (mCard != null)
                {
                    mCard.gameObject.SetActive(false);
                }
                mHasValidContent = false;
            }
            // Keeps an emptied slot from still looking selected.
            if (!mHasValidContent && mRing != null && mRing.gameObject.activeSelf)
            {
                mRing.gameObject.SetActive(false);
            }
        }
        catch (Exception e)
        {
            FC.Debug.LogError("ItemDataLink ErrorMessage is " + e.Message + " stack track is  " + e.StackTrace);
        }
    }
    /// <summary>
    /// Arena counterpart of the JSON path, reading typed fields. It handles types 1, 2 and 3 only,
    /// so 4 or 5 take the empty branch. Type 2 binds the portrait through &lt;path&gt;.extra
    /// whether or not extra is set.
    /// </summary>
    private void setArenaRewardData(ArenaRewardItemVO item)
    {
        mSpriteGroup.size = new Vector2(0f, 0f);
        mSpriteGroup.unifiedSize = new Vector2(1f, 1f);
        mSpriteGroup.scaleSize = new Vector2(1f, 1f);
        mType = item.type;
        if (item.subType != -1)
        {
            mItemId = item.subType;
        }
        mItemCount = item.count;
        mHasValidContent = true;
        mSpriteGroup.gameObject.SetActive(true);
        if (mType == 1)
        {
            mSpriteGroup.atlasName = "Item";
            int result = mItemId;
            ItemData data = ItemUtil.GetItemData(mItemId);
            if (data != null && data.imgID > 0)
            {
                result = data.imgID;
            }
            if (mSpriteGroup.HasSprite(result.ToString()))
            {
                mSpriteGroup.gameObject.SetActive(true);
                mOTATexture.gameObject.SetActive(false);
                mSpriteGroup.spriteName = result.ToString();
            }
            else
            {
                mSpriteGroup.gameObject.SetActive(false);
                mOTATexture.gameObject.SetActive(true);
                mOTATexture.SetOTAData("ArtOTA/Item/" + result.ToString(), string.Empty);
            }
            if (mItemCount > 1)
            {
                mLabel.text = "X" + mItemCount.ToString();
            }
            else
            {
                mLabel.text = string.Empty;
            }
            mGrid.gameObject.SetActive(false);
            if (mCard != null)
                mCard.gameObject.SetActive(false);
            nCardID = string.Empty;
        }
        else if (mType == 2)
        {
            mSpriteGroup.gameObject.SetActive(false);
            mGrid.gameObject.SetActive(false);
            mLabel.text = string.Empty;
            DeckItemVO sub_token = item.extra;
            if (sub_token != null)
            {
                nCardID = sub_token.id.ToString();
            }
            if (mCardDetail != null)
            {
                mCardDetail.click = false;
            }
            if (mCard != null)
            {
                mCard.gameObject.SetActive(true);
                PortraitDataLink = UIDataLinkPortrait.Link(mCard, dataStoreID, dataPath + ".extra", -1);
            }
        }
        else if (mType == 3)
        {
            mOTATexture.gameObject.SetActive(false);
            mSpriteGroup.atlasName = "Resource";
            mSpriteGroup.spriteName = GetResourceNameByID(mItemId);
            mGrid.gameObject.SetActive(false);
            if (mCard != null)
                mCard.gameObject.SetActive(false);
            if (mItemCount > 1)
            {
                mLabel.text = "X" + mItemCount.ToString();
            }
            else
            {
                mLabel.text = string.Empty;
            }
        }
        else
        {
            mSpriteGroup.gameObject.SetActive(false);
            mGrid.gameObject.SetActive(false);
            mLabel.text = string.Empty;
            if (mCard != null)
            {
                mCard.gameObject.SetActive(false);
            }
            mHasValidContent = false;
        }
    }

    /// <summary>
    /// Resource sprite per type and id: type 4 knows ids 1 and 2, type 3 ids 1 to 6. For example,
    /// type 3 id 4 gives "gold", while type 4 id 4 gives an empty name.
    /// </summary>
    private string GetResourceNameByID(int id)
    {
        if(mType == 4)
        {
            switch(id)
            {
                case 1:
                    return "guild_gold";
                case 2:
                    return "guild_medallion";
            }
        }
        if (mType == 3)
        {
            switch (id)
            {
                case 4:
                    return "gold";
                case 3:
                    return "exp";
                case 5:
                    return "fp";
                case 1:
                    return "ap";
                case 2:
                    return "bp";
                case 6:
                    return "gems";
            }
        }       
        return string.Empty;
    }
    
    /// <summary>
    /// Acts only for card entries inside a list: it needs the parent set by CommonItemListDataLink
    /// and a card id. It resolves the card through GDSUtil and passes it with this slot's index to
    /// the parent.
    /// </summary>
    private void OnClick()
    {
        if(mParent != null && !string.IsNullOrEmpty(nCardID))
        {
            DeckItemVO item = GDSUtil.GetCard(nCardID);
            mParent.OnItemClick(mIndex, item);            
        }        
    }

    public void ShowRing(bool show)
    {
        if (mRing != null)
        {
            mRing.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// The itembg child must exist, since mBg is dereferenced without the null check ShowRing uses.
    /// </summary>
    public void ShowBg(bool show)
    {
        mBg.gameObject.SetActive(show);
    }

    /// <summary>
    /// Toggles the label node itself, independently of the count text OnDataChanged writes.
    /// </summary>
    public void ShowCount(bool show)
    {
        mLabel.gameObject.SetActive(show);
    }
}
