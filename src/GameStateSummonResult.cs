/*
 * Lists summon results. It creates the "DataStoreGachaResult" store once; on enter it overwrites
 * the store with the reply, sets a title from the asset count and links the card scroll list to
 * "assets". Focusing a card updates the name label, and clicking one opens its card profile.
 * Leaving through back pops the state and runs ShowAward, which pushes a reward dialog for
 * "rewardItems" when there are any and otherwise checks "nextTier" directly, requesting
 * getGachaNew when it is present. If any asset of type 2 has 5 or more stars, the rating dialog is
 * opened.
 */
using FC.State;
using FC.UI;
using FC.DS;
using FC;
using Newtonsoft.Json.Linq;

public class GameStateSummonResult : GameState
{
    public const string	StateName				= "summonResult";
    
    // Datastore Refs
    public const string DataStore_GachaResult = "DataStoreGachaResult";
    
    UILabel m_StarLabel;
    UILabel m_NameLabel;
    UILabel m_TitleLabel;
    
    public override string id
    {
        get { return StateName; }
    }
    
    public override void Initialize()
    {
        CreateDataStoreJson(DataStore_GachaResult);
    }
    
    protected override void OnEnter( object data)
    {
        // The store is overwritten with the reply before anything below reads "assets" from it.
        GetDataStore(DataStore_GachaResult).SetValue(string.Empty, data);
        UIScreen screen = CreateScreen( StateName );
        
        m_NameLabel = screen.GetUINode("ID_Name") as UILabel;
        m_TitleLabel = screen.GetUINode("ID_Title") as UILabel;
        m_StarLabel = screen.GetUINode("ID_Rarity") as UILabel;
        
        // Stays 0 when "assets" is missing. The title string is formatted with the count, so 10
        // assets passes 10.
        int count = 0;
        JArray array = GameState.GetDataStore(DataStore_GachaResult).GetValue("assets") as JArray;
        if (array != null)
            count = array.Count;
        
        string title = StringUtil.GetString("gacha.resultTitle", count);
        
        m_TitleLabel.SetData(title);
        
        UINode Summon_CardList = screen.GetUINode("Summon_CardList");
        
        UICustomListLink CardLink = UICustomListLink.Link<UIDataLinkFigure>(Summon_CardList, DataStore_GachaResult, "assets");
        
        // The click passes the card's GameObject, and ShowCardDetail reads the asset JObject from
        // its listener parameter.
        CardLink.actions.On<UnityEngine.GameObject>("Event_OnClickCard", ShowCardDetail);
        
        (Summon_CardList as UIScrollList).OnFocus = OnScrollListFocus;
        
        SetMenuAndBackground();
        PushScreen( screen, 10);
        
        // Runs after the screen is pushed, so the rating dialog opens above the results.
        ShowAppIRater(array);
    }
    
    protected override void  OnLeave()
    {
        DisableState("menu");
    }
    
    /// <summary>
    /// Restores this screen's menu and background when a state pushed over it, such as CardProfile,
    /// returns.
    /// </summary>
    protected override void OnContinued(string prevID)
    {
        SetMenuAndBackground();
    }
    
    private void SetMenuAndBackground()
    {
        GameStateMenu.MenuData menu_data = new GameStateMenu.MenuData();
        // Uses the Back callback instead of a target state name, so leaving also runs ShowAward.
        menu_data.AddMenuItem("back", "sidebar.common.back", null, Back, false, false, false);
        
        ActiveState("menu", menu_data, true);
        ActiveState("Background", "Art/Common/background/common_bg", true);
    }
        
    void Back(GameStateMenu.MenuDataItem menu)
    {
        PopState();
        
        ShowAward();
    }
    
    /// <summary>
    /// Static so that GameStateSummonAnimation can call it after a single-card profile closes. It
    /// reads only from the result store.
    /// </summary>
    public static void ShowAward()
    {
        JArray rewards = GameState.GetDataStore(DataStore_GachaResult).GetValue("rewardItems") as JArray;
        if (rewards != null && rewards.Count > 0) {
            GameStateGetReward.RewardParam param = new GameStateGetReward.RewardParam();
            param.dsID = DataStore_GachaResult;
            param.dsPath = "rewardItems";
            // The next-tier check waits until the reward dialog is confirmed. With no rewards it
            // runs at once.
            param.okCallback = showAwardCallback;
            GameState.PushState("getRewardeee", param);
        }
        else {
            showAwardCallback();
        }
    }
    
    public static void showAwardCallback() {
        // Check for next tier & send getGachaNew request
        var nextTier = GameState.GetDataStore(DataStore_GachaResult).GetValue("nextTier") as JObject;
        // Only a JObject under "nextTier" sends the request; a missing key or any other shape
        // sends nothing. GameStateSummon handles the getGachaNew reply.
        if (nextTier != null) {
            var req = Facade.Instance.GetRequest("getGachaNew");
            GameState.SendRequest(req);
        }
    }
    
    public void OnScrollListFocus(int index)
    {
        // Index 3 gives "assets[3].extra.id". The id must parse as an int to look up the
        // "card.name." string; otherwise the name label is left unchanged.
        string path = string.Format("assets[{0}].extra.id", index);
        
        object ds_value = GameState.GetDataStore(DataStore_GachaResult).GetValue(path);

        int cardID = 0;
        if (ds_value != null)
        {
            string scardID = ds_value.ToString();
            if (int.TryParse(scardID,out cardID))
            {
                string cardName = StringUtil.GetString("card.name." + cardID);
                if (null != m_NameLabel)
                {
                    m_NameLabel.SetData(cardName);
                }
            }
        }
    }
    
    private void ShowCardDetail(UnityEngine.GameObject obj)
    {        
        // Returns without action unless the listener parameter is a JObject that has an "extra"
        // token.
        JToken t = UIEventListener.Get(obj).parameter as JObject;
        
        if (t == null)
            return;

        t = t.SelectToken("extra");
        if (t == null)
            return;

        DeckItemVO dummyDeckItem = JSON.ParseObject<DeckItemVO>(t.ToString());

        if (dummyDeckItem != null)
        {
            Debug.Log("ShowCardDetail  " + dummyDeckItem.gid + dummyDeckItem.name);
            
            CardProfileData data = new CardProfileData();
            data.item = dummyDeckItem;
            PushState("CardProfile", data);
        }
    }
    
    private void ShowAppIRater(JArray array)
    {
        if (array == null || array.Count == 0)
            return;
        
        bool is_5_card = false;
        // Stops at the first asset of type 2 whose extra.star is 5 or more. A missing star counts
        // as 0.
        for (int i = 0; i < array.Count; ++i)
        {
            JObject reward = array[i] as JObject;
            int type = reward.Value<int>("type");
            if (type == 2)
            {
                int star = Util.ParseInt(reward.SelectToken("extra.star"), 0);
                if (star >= 5)
                {
                    is_5_card = true;
                    break;
                }
            }
        }
        
        if (is_5_card)
        {
            // Gets the "AppIRater" state by id and uses it as a GameStateRate to open the rating
            // dialog.
            GameState state = GetState("AppIRater");
            (state as GameStateRate).OpenAppIRaterDlg();
        }
    }
}
