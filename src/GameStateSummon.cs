/*
 * Builds the summon screen. Its header shows friend points, the summon stone count from the item
 * store entry whose itemId is 4, and a current/max card count. It also wires the close, shop and
 * guild shop buttons and links a list of gacha entries from the "gachaList" store, where each
 * item's button fires DoSummon. Network replies drive the flow: "getGacha" fills the store,
 * "getGachaNew" refills it and goes to this state again, and "doGacha" pushes the animation state
 * with the reply. The static select field lets callers preselect a gacha id to scroll to on entry,
 * and OnLeave clears it.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC.DS;
using FC.Net;

public class GameStateSummon : FC.State.GameState
{
    public const string		StateName						= "summon";

    /// <summary>
    /// Gacha id to scroll to on the next entry; 0 means no scrolling.
    /// </summary>
    public static int		select							= 0;

    /// <summary>
    /// Kept so that RefreshList can re-sync the list when gems change.
    /// </summary>
    private FC.UI.UICustomListLink	listLink_;
    
    public override string id
    {
        get { return StateName; }
    }
    
    public override void Initialize()
    {
        // Created once in Initialize rather than OnEnter, so a getGacha reply can fill it before
        // the screen is built and the data lasts across visits.
        CreateDataStoreJson("gachaList");
    }
    
    protected override void OnEnter(object data)
    {
        FC.UI.UIScreen screen = CreateScreen(StateName);
        
        FC.UI.UIReference refNode = (FC.UI.UIReference)screen.GetUINode( "TitleRef" );
        FC.UI.UINode Node = refNode.refObject;
        
        FC.UI.UINode friendPoint = Node.GetUINode("ID_Charm");
        FC.UI.UINode summonStone = Node.GetUINode("ID_SummonStone"); //召唤石
        FC.UI.UILabel CurrCardCount = Node.GetUINode("ID_Card") as FC.UI.UILabel; //身上召唤图数量
        
        FC.UI.UIGeneralNodeLink.Link(friendPoint, "playerinfo", "friendPoint");
        
        FC.DS.DataStore items = FC.Facade.Instance.dataStoreManager.GetDataStore( "item" );
        Newtonsoft.Json.Linq.JArray items_array = (Newtonsoft.Json.Linq.JArray)items.GetValue( "items" );
        // Linear scan of the item store. Each entry with itemId 4 links the stone label to its own
        // index, so a match at index 2 gives the path "items[2].itemCount". With no match the
        // label stays unlinked.
        for( int i = 0; i < items_array.Count; ++i )
        {
            if( items_array[i].Value<int>( "itemId" ) == 4 )
            {
                string path = "items[" + i.ToString() + "].itemCount";
                FC.UI.UIGeneralNodeLink.Link( summonStone, "item", path );
            }
        }
        
        FC.UI.UINode Item_Num = Node.GetUINode("Item_Num");
        if( null != Item_Num ) Item_Num.gameObject.SetActive(false);
        
        // Uses the player info store only as a change trigger. The lambda builds text such as
        // "35/100" from PlayerInfoUtil instead of reading a store path.
        FC.UI.UIGeneralNodeLink.Link(CurrCardCount, "playerinfo", string.Empty, new FC.Function<object>(
            ()=>
            {
                return PlayerInfoUtil.currCardCount.ToString() + "/" + PlayerInfoUtil.maxCardCount.ToString();
            }
        ));
        
        FC.UI.UINode close = screen.GetUINode("close");
        FC.UI.UIEventListener.Get(close.gameObject).onClick = OnClickClose;
        
        FC.UI.UIReference btnRef = (FC.UI.UIReference)screen.GetUINode( "BtnRef" );
        FC.UI.UINode refNode_Btn = btnRef.refObject;
                                                                                 
        FC.UI.UINode summon_Btn = refNode_Btn.GetUINode("SummonBtn");
        FC.UI.UIEventListener.Get(summon_Btn.gameObject).onClick = OnClickSummon;
        
        FC.UI.UINode shop_Btn = refNode_Btn.GetUINode("ShopBtn");
        FC.UI.UIEventListener.Get(shop_Btn.gameObject).onClick = OnClickShop;

        FC.UI.UINode guildshop_Btn = refNode_Btn.GetUINode("GuildShopBtn");
        FC.UI.UIEventListener.Get(guildshop_Btn.gameObject).onClick = OnClickGuildShop;

        // Assumes the summon button is a UIButtonSliced. Copying the pressed slice into both the
        // normal and the current slice makes it show its pressed look at rest.
        FC.UI.UIButtonSliced btn = (FC.UI.UIButtonSliced)summon_Btn;
        btn.normalSliceData = btn.pressSliceData;
        btn.slicedData = btn.pressSliceData;
        
        FC.UI.UINode Summon_CardList = screen.GetUINode("SummonItemGrid");
        listLink_ = FC.UI.UICustomListLink.Link<DataLinkSummonItem>( Summon_CardList, "gachaList", "gacha" );
        // Each list item raises "SummonButtonClick" with a gacha id string, which is routed to
        // DoSummon.
        listLink_.actions.On<string>("SummonButtonClick", DoSummon);
        
        FC.UI.UIReference adRef = (FC.UI.UIReference)screen.GetUINode("gachaAD");
        
        // The banner portrait is linked only when "banner" is a non-empty array; otherwise its
        // node is hidden.
        if (hasAD())
        {
            UIDataLinkPortraitAD.Link(adRef.refObject, "gachaList", "banner[0].card");
        }
        else
        {
            adRef.gameObject.SetActive(false);
        }

        // Re-syncs the gacha list whenever the player's gems change.
        FC.UI.UIGeneralCallbackLink.Link(screen, "playerinfo", "gems", RefreshList);

        PushScreen( screen, 10 );
        
        // Runs after PushScreen. A match at list index 2 sets the panel offset to y = -220 + -2 *
        // 350 = -920. An id not in the list leaves the offset unchanged.
        if (select != 0)
        {
            int _id = select;

            JArray js = (JArray)GetDataStore("gachaList").GetValue("gacha");
            if (js != null)
            {
                for (int i = 0; i < js.Count; ++i)
                {
                    int id = js[i].Value<int>("gachaId");
                    if (id == _id)
                    {
                        FC.UI.UIPanel p = screen.GetUINode("ListPanel") as FC.UI.UIPanel;
                        p.Offset = new Vector2(0, -220 + -i * 350);
                        break;
                    }
                }
            }
        }
    }
    
    private void RefreshList()
    {
        if (null != listLink_)
            listLink_.Sync();
    }
    
    /// <summary>
    /// Resetting select here stops a later visit from scrolling to an old choice.
    /// </summary>
    protected override void OnLeave()
    {
        PopScreen(10);
        
        select = 0;
        
        DisableState( "menu" );
    }
    
    protected override void OnPaused()
    {
    }
    
    protected override void OnShow()
    {
        SetMenuAndBackground();
    }
    
    private void SetMenuAndBackground()
    {
        GameStateMenu.MenuData menu_data = new GameStateMenu.MenuData();
        menu_data.AddMenuItem("party", "sidebar.chrome.party", "GotoParty", null, false, false, false);
        menu_data.AddMenuItem("back", "sidebar.common.back", "GotoChrome", null, false, false, false);
        menu_data.bShowBuyGems = true;
        
        DisableState("ChatDialoge");
        ActiveState("menu", menu_data, true);
        ActiveState("Background", "Art/Common/background/common_bg", true);
    }
    
    public override bool OnNetEvent(string id, JToken data)
    {
        switch( id )
        {
        case "getGacha":
            {
                // Stores the reply as a JSON string under the empty path, replacing the whole
                // list.
                GetDataStore("gachaList").SetValue( string.Empty, data.ToString() );
            }
            return true;
        case "getGachaNew":
            {
                GetDataStore("gachaList").SetValue( string.Empty, data.ToString() );
                // After refreshing the data, goes to the summon state by name so its screen is
                // built from the new list.
                GotoState( GameStateSummon.StateName );
            }
            return true;
        case "doGacha":
            {
                // The doGacha reply becomes the enter data of the summonAnimation state.
                PushState( "summonAnimation", data );
            }
            return true;
        }
        
        // Any other event id is reported as not handled here.
        return false;
    }
    
    public void DoSummon(string summonID)
    {
        // When GameStateFTE.IsOfflineFte is set, no request is sent and EmitFTEMsgs(1, 150) runs
        // instead.
        if (false == GameStateFTE.IsOfflineFte)
        {
            SoundHelper.PlaySFX( "UI/Summon/Button" );
            Request req = GetRequest("doGacha");
            req.AddData("gachaId", summonID);
            SendRequest( req );    
        }
        else
        {
            GameStateFTE.EmitFTEMsgs(1, 150);
        }
    }

    void OnClickClose( GameObject obj )
    {
        GotoState( "chrome" );
    }
    
    void OnClickSummon( GameObject obj )
    {
        
    }
    
    void OnClickShop( GameObject obj )
    {
        Module.Goto("shop");
    }

    void OnClickGuildShop( GameObject obj )
    {
        // The request is sent only if GetRequest returns one; its reply is not handled in this
        // class.
        Request req = GetRequest("getGuildShopItems");
        if (req != null)
        {
            SendRequest(req);
        }
    }
    
    /// <summary>
    /// Returns true only when the store exists and "banner" is a JArray with at least one element.
    /// A missing key, a non-array value or an empty array gives false.
    /// </summary>
    private bool hasAD()
    {
        DataStore ds = GetDataStore("gachaList");
        if (ds == null)
            return false;
        
        var node = ds.GetValue("banner") as JToken;
        var jsArray = node as JArray;
        if (jsArray == null || jsArray.Count <= 0)
        {
            return false;
        }
        
        return true;
    }
}
