/*
 * Shows a boss damage ranking from a server list and highlights the current player's own row. When
 * a "questBossRankList" event arrives, OnNetEvent stores the payload in a JSON data store and
 * pushes this state. OnEnter then reads the store, binds the list so each row gets an item link at
 * "list[i]", and binds a separate MyRef row to the entry whose uid matches the player.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC;
using FC.UI;
using FC.Net;
using FC.DS;
using FC.State;

//Link
public class BossDamageRankItemLink : UIDataLink
{
    private UILabel mRank;
    private UILabel mPlayerName;
    private UILabel mDamage;
    private UILabel mTimes;    

    /// <summary>
    /// Gets the existing component or adds one, so relinking a node reuses its link. The labels are
    /// blanked before Sync so no stale text stays when the new data has no item.
    /// </summary>
    public static BossDamageRankItemLink Link(UINode go,  string dsID, string path)
    {
        BossDamageRankItemLink link = go.GetComponent<BossDamageRankItemLink>();
        if (null == link)
        {
            link = go.gameObject.AddComponent<BossDamageRankItemLink>();
        }
        link.mRank      = go.GetUINode("RankValue") as UILabel;
        link.mPlayerName = go.GetUINode("PlayerName") as UILabel;
        link.mDamage = go.GetUINode("DamageValue") as UILabel;
        link.mTimes = go.GetUINode("TimesValue") as UILabel;

        link.InitLabel();

        link.dataStoreID = dsID;
        link.dataPath    = path;        
        link.Sync();
        
        return link;
    }

    private void InitLabel()
    {
        mRank.text       = string.Empty;
        mPlayerName.text = string.Empty;
        mDamage.text     = string.Empty;
        mTimes.text      = string.Empty;
    }

    /// <summary>
    /// Only a JToken fills the row; any other data leaves the labels as they were. Missing fields
    /// come back null.
    /// </summary>
    public override void OnDataChanged(object data)
    {
        JToken item = data as JToken;
        if(null!=item)
        {
            mRank.text = item.Value<string>("rank");
            mPlayerName.text = item.Value<string>("name");
            mDamage.text = item.Value<string>("damage");
            mTimes.text = item.Value<string>("time");           
        }
    }
}

public class BossDamageRankListLink : UIGeneralListLink
{
    public override void LinkListItem(UINode go, int index)
    {
        // Builds the element path from the list path, for example "list" with index 3 gives
        // "list[3]".
        BossDamageRankItemLink link = BossDamageRankItemLink.Link(go, dataStoreID, dataPath + "[" + index + "]");
        link.Sync();
    }

    public static BossDamageRankListLink Link(UINode go, string dsID, string path)
    {
        BossDamageRankListLink link = go.GetComponent<BossDamageRankListLink>();
        if (null == link)
            link = go.gameObject.AddComponent<BossDamageRankListLink>();

        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();

        return link;
    }
}
//State
public class BossDamageRankState : GameState
{
    public const string StateName = "bossdamagerank";
    public const string DataStore_BossRankList = "bossranklist";
    

    public override string id
    {
        get
        {
            return StateName;
        }
    }

    public override bool HidePrevious
    {
        get
        {
            return false;
        }
    }

    protected override void OnEnter(object data = null)
    {
        UIScreen screen = CreateScreen(id);

        // OnNetEvent fills the store before pushing this state. If the store is empty, jData is
        // null and the reads below throw.
        JToken jData = GetDataStore(DataStore_BossRankList).GetValue(string.Empty) as JToken;       

        UINode btnClose = screen.GetUINode("CloseBtn");
        UIEventListener.Get(btnClose.gameObject).onClick = OnClickClose;

        UILabel lblFinder = screen.GetUINode("FinderValue") as UILabel;
        lblFinder.text = jData.Value<string>("finder");

        UINode listNode = screen.GetUINode("RankingItemList");
        BossDamageRankListLink.Link(listNode, DataStore_BossRankList, "list");

        // Linear search in which the first uid match wins; iMyIndex stays -1 when the player is
        // not in the list.
        int uid = PlayerInfoUtil.uid;
        int iMyIndex = -1;

        // If "list" is missing or is not an array, array is null and reading Count throws.
        JArray array = jData.SelectToken("list") as JArray;
        for (int i = 0; i < array.Count; i++)
        {
            if (array[i].Value<int>("uid") == uid)
            {
                iMyIndex = i;
                break;
            }
        }        
            
        UINode myRankNode = screen.GetUINode("MyRef");
        if (iMyIndex > -1)
        {
            // The player's row binds to the same store element as their entry in the list, for
            // example "list[4]".
            BossDamageRankItemLink.Link(myRankNode, DataStore_BossRankList, "list[" + iMyIndex.ToString()+"]");
        }
        else
        {
            // Binds to no store or path; the labels were already blanked by InitLabel.
            BossDamageRankItemLink.Link(myRankNode, string.Empty, string.Empty);
        }

        PushScreen(screen, 10);
        
    }
  
    protected override void OnLeave()
    {
        PopScreen(10);
    }

    protected override void OnPaused()
    {
    }

    public override void Initialize()
    {
        CreateDataStoreJson(DataStore_BossRankList);
    }

    protected override void OnContinued(string prevID)
    {
    }

   
    public override bool OnNetEvent(string id, JToken data)
    {        
        // The payload is stored before the push because OnEnter reads it straight from the store.
        if (id == "questBossRankList")
        {                        
            GetDataStore(DataStore_BossRankList).SetValue(string.Empty, data);
            PushState(StateName);
    
            return true;
        }

        return false;
    }

    void OnClickClose(GameObject go)
    {        
        PopState();
    }
    
}
