/*
 * Shows a guild summon battle's member list in a scroll list, plus a separate row for the current
 * player. On enter it creates a JSON data store and fills it from the passed JObject, copying the
 * member whose uid matches the player into a "myself" key. It then binds the scroll list to
 * "members" and the reference node to "myself". Leaving deletes the store and clears the created
 * screens, and the close button pops the state.
 */
using FC.UI;
using Newtonsoft.Json.Linq;
using FC.Net;
using FC;
using FC.State;

public class GameStateGuildSummonBattleDetail : FC.State.GameState
{
    public const string	StateName				= "GuildSummonBattleDetail";
    
    #region DataStore
    private const string DataStore_BattleDetail = "DataStore_BattleDetail";
    #endregion
    
    private UIScreen screen;
    
    public override string id
    {
        get { return StateName; }
    }
    
    public override bool HidePrevious
    {
        get
        { 
            return true;
        }
    }
    
    public override void Initialize()
    {
    }
    
    protected void RegisterDataStore()
    {
        CreateDataStoreJson(DataStore_BattleDetail);
    }
    
    protected void UnRegisterDataStore()
    {
        DeleteDataStore(DataStore_BattleDetail);
    }
    
    protected void InitScreen( UIScreen screen )
    {
        UIScrollList scrollList = screen.GetUINode("DetailScrollList") as UIScrollList;
        UICustomListLink.Link<GuildSummonBattleDetailItemDataLink>(scrollList, DataStore_BattleDetail, "members");
        
        UIReference myselfUIRef = screen.GetUINode("Myself") as UIReference;
        GuildSummonBattleDetailItemDataLink.Link(myselfUIRef.refObject, DataStore_BattleDetail, "myself");
        
        UIEventListener closeButton = UIEventListener.Get(screen.GetUINode("CloseButton").gameObject);
        closeButton.onClick = Close;
    }
    
    protected override void OnEnter(object data)
    {
        // The order matters: the store must exist before InitDataStore writes to it, and it must
        // be filled before InitScreen links nodes to its paths.
        RegisterDataStore();
        screen = CreateScreen(id);
        InitDataStore(data);
        InitScreen(screen);
        
        PushScreen(screen, 10);
    }
    
    private void InitDataStore(object d)
    {
        if (d != null)
        {
            JObject result = d as JObject;
            
            // Expects a JObject with a "members" array. Only the first member whose uid equals the
            // player's is copied; for example, members with uids 7 and 9 and a player uid of 9
            // make "myself" the second entry.
            JArray arr = result.Value<JArray>("members");
            foreach (JToken sig in arr)
            {
                if (sig.Value<int>("uid") == PlayerInfoUtil.uid)
                {
                    // If no member matches, no "myself" key is added, and the myself row is linked
                    // to a path that does not exist.
                    result.Add("myself", sig);
                    break;
                }
            }
            // An empty path replaces the whole store value with the object that now carries
            // "myself".
            GameState.GetDataStore(DataStore_BattleDetail).SetValue(string.Empty, result);                
        }
    }
    
    protected override void OnShow()
    {
        DisableState("ChatDialoge");
        DisableState( "menu" );

    }
    
    protected override void OnPaused()
    {
    }
    
    protected override void OnLeave()
    {
        // Pairs with RegisterDataStore in OnEnter, so each visit starts with a new store.
        UnRegisterDataStore();
        
        ClearScreensCreated();
    }
    
    void Close(UnityEngine.GameObject obj)
    {
        PopState();
    }
}
