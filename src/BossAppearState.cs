/*
 * Shows a boss-encounter dialog built from a JSON payload, with a boss picture, name, description
 * and rewards, and lets the player close it, fight the boss or involve their guild. The whole
 * payload is kept in a JSON data store so the picture and reward links can bind to it. Battle
 * leaves the dialog and hands the battle id, card id and a message type to BossAppearEffectState.
 * The guild button sends an invite request when s_IsInGuild is true; otherwise it requests guild
 * data, and the getGuild reply in OnNetEvent either opens GuildGate or closes the dialog.
 */
using FC;
using FC.DS;
using FC.UI;
using FC.State;
using FC.Net;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class BossAppearState : GameState
{
    public const string StateName = "bossappear";

    /// <summary>
    /// This name serves both as the data store id and as the source that the picture and
    /// reward-list links bind to.
    /// </summary>
    public const string DataStore_BossAppear = "datastore_bossappear";

    /// <summary>
    /// Static flag that is read on entry to pick the guild label text and on a guild click to pick
    /// between inviting and fetching guild data.
    /// </summary>
    public static bool s_IsInGuild = false;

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
    
    UILabel mBossName;
    UILabel mBossDes;

    UIGrid  mRewardRoot;

    UILabel mGuildTextName;

    int mBattleID;
    bool mOpenGuild;

    int mBossId;
    /// <summary>
    /// Holds the payload's guildStatus; a value of 1 selects QuestBossMsg for the battle and any
    /// other value selects NormalBossMsg.
    /// </summary>
    int mBattleFunction;

    protected override void OnEnter(object data = null)
    {
        // jdata is null when data is not a JToken, and the Value reads below would then throw.
        JToken jdata = data as JToken;

        DataStore dataStore = GameState.GetDataStore(DataStore_BossAppear);
        // The whole payload is stored at the empty path before the links are created, because the
        // picture link reads the root and the reward list reads "rewards" from this store.
        dataStore.SetValue(string.Empty, data);

        UIScreen screen = CreateScreen(id);       
        
        UINode btnClose = screen.GetUINode("closeButton");
        UIEventListener.Get(btnClose.gameObject).onClick = OnCloseClick;

        btnClose = screen.GetUINode("cacelButton");
        UIEventListener.Get(btnClose.gameObject).onClick = OnCloseClick;

        UINode btnBattle = screen.GetUINode("battleButton");
        UIEventListener.Get(btnBattle.gameObject).onClick = OnBattleClick;        

        UINode btnGuild = screen.GetUINode("guildButon");
        UIEventListener.Get(btnGuild.gameObject).onClick = OnGuildClick;        

        UINode bossIcon = screen.GetUINode("bossIcon");
        UIDataLinkPicture pictureLink = UIDataLinkPicture.Link(bossIcon, DataStore_BossAppear, string.Empty);

        mRewardRoot = screen.GetUINode("rewardRoot") as UIGrid;        

        mBossDes = screen.GetUINode("bossDes") as UILabel;
        // The id is read as a string to build localization keys; for example, bossId 12 gives
        // "boss.name.12" and "boss.desc.12", with an empty string as the fallback.
        string bossId = jdata.Value<string>("bossId");
        mBossDes.text = StringUtil.GetString("boss.desc."+bossId, string.Empty);

        mBossName = screen.GetUINode("bossName") as UILabel;
        mBossName.text = StringUtil.GetString("boss.name." + bossId, string.Empty);

        mGuildTextName = screen.GetUINode("bossappear_guildtext") as UILabel;
        if (s_IsInGuild)
        {
            mGuildTextName.text = StringUtil.GetString("bossappear.guild.joined");
        }
        else
        {
            mGuildTextName.text = StringUtil.GetString("bossappear.guild.enter");
        }

        // These three fields are read here but used only by the button handlers.
        mBattleID = jdata.Value<int>("battleId");
        mBossId  = jdata.Value<int>("cardId");
        mBattleFunction = jdata.Value<int>("guildStatus");

        CommonItemListDataLink.Link(mRewardRoot, DataStore_BossAppear, "rewards", false);

        PushScreen(screen, 10);
    }

    /// <summary>
    /// Creates the JSON store that OnEnter writes into, so that store exists before any entry.
    /// </summary>
    public override void Initialize()
    {
        CreateDataStoreJson(DataStore_BossAppear);
    }
        
    protected override void OnLeave()
    {
        PopScreen(10);          
    }

    protected override void OnPaused()
    {        
    }

    protected override void OnContinued(string prevID)
    {        
    }

    protected override void OnShow()
    {
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        // getGuild replies are ignored while this dialog is not shown.
        if (!isShow)
        {
            return false;
        }
        if (id == "getGuild")
        {
            GuildVO guild = JSON.ParseObject<GuildVO>(data.ToString());
            // Any status other than 1 opens GuildGate and consumes the event. A status of 1 closes
            // this dialog and still returns false.
            if(guild.status!=1)
            {
                GameState.PushState("GuildGate",guild );
                return true;
            }
            else
            {
                PopState();
            }
        }
       
        return false;
    }

    void OnCloseClick(GameObject go)
    {
        // QuestEventMgr is told the action finished on close and on a guild click, but not on
        // Battle.
        QuestEventMgr.Instance.ActionFinished();
        PopState();
    }

    void OnBattleClick(GameObject go)
    {
        // The dialog pops before the effect state is pushed; the instance fields read afterwards
        // still hold this entry's values.
        PopState();

        // Both branches use GuildQuestBossScene and the same message key and differ only in the
        // message type.
        if (mBattleFunction == 1)
        {
            BossAppearEffectState.BattlePVE(mBattleID, mBossId, BattleSceneType.GuildQuestBossScene, BossBattleMsgType.QuestBossMsg, "quest.bossappear.normal");
        }
        else
        {
            BossAppearEffectState.BattlePVE(mBattleID, mBossId, BattleSceneType.GuildQuestBossScene, BossBattleMsgType.NormalBossMsg, "quest.bossappear.normal");
        }
    }

    void OnGuildClick(GameObject go)
    {
        if (s_IsInGuild)
        {
            // Sends the invite with the battle id, closes the dialog and then shows an OK-only
            // tip.
            Request req=GameState.GetRequest("questBossInviteGuild");
            req.AddData("battleId",mBattleID.ToString());
            GameState.SendRequest(req);
            PopState();    
 
            string content=StringUtil.GetString("bossappear.invite.tips");
            ConfirmDialogeData data=new ConfirmDialogeData(content,string.Empty,
                ConfirmDialogeData.ButtonFlag.OK,null);
            GameState.PushState("confirmDialoge",data);
        }
        else
        {
            Request req=GameState.GetRequest("getGuild");
            if(null!=req)
            {
                GameState.SendRequest(req);
            }
        }
        
        // This runs on both paths, including right after a getGuild request whose reply has not
        // yet arrived.
        QuestEventMgr.Instance.ActionFinished();

    }
   
}
