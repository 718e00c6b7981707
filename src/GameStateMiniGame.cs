using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FC;
using FC.Net;
using FC.State;
using FC.DS;
using FC.UI;
using RENNOTO;
using Newtonsoft.Json.Linq;

/// <summary>
/// Main mini-game state. Its static members look the registered instance up through the state
/// manager on every call, so they only work once the state has been registered under StateName;
/// GameStateMiniGameConfirm and MiniGameOpt reach its data and requests through them.
/// </summary>
public class GameStateMiniGame : GameState
{
    /// <summary>
    /// Used as the state id, as the screen name in OnEnter, and as the state name handed to
    /// GameStateDownload.
    /// </summary>
    public const string  StateName = "miniGame";
    public override string id { get { return GameStateMiniGame.StateName; } }
    /// <summary>
    /// Name of the store that holds the current MiniGameVO; the banner, cost, reward and option
    /// links in all three classes bind to paths inside it.
    /// </summary>
    public const string MiniGameDataStore = "MiniGameDataStore";
	/// <summary>
	/// Prefix for the art assets, which are named miniGameBG_{id}, miniGameToken_{id}_{type} and
	/// miniGameBox_{id} below.
	/// </summary>
	public const string MiniGameOTAPath = "ArtOTA/MiniGame/";
    /// <summary>
    /// Only the miniGameID setter writes this, as the decimal id; it is appended to string-table
    /// keys so each game id can have its own texts.
    /// </summary>
    private string m_suffix = string.Empty;
    private int                             m_nMiniGameID;
    DataStoreClass<MiniGameVO>              m_miniGameDS;
    private MiniGameVO                      m_miniGameVO;
    private MiniGameOptionDataLink          m_DataLink;
    /// <summary>
    /// True only when the player lacks enough tokens and also has fewer gems than the play costs;
    /// MiniGameOpt.OnClickBox reads it to send the player to payment instead of playing.
    /// </summary>
    public static bool IsOpenGems
    {
        get
        {
            GameStateMiniGame pMy = Facade.Instance.stateManager.GetState(StateName) as GameStateMiniGame;
            return pMy.m_openGems;
        }
    }
    private bool m_openGems;
    /// <summary>
    /// Copy of the token sprite that flies onto the token counter; its start position is saved in
    /// OnEnter so every flight starts from the same spot.
    /// </summary>
    private UINode m_aniTokenNode;
    private UINode m_miniGameToken;
    private UINode m_seedNum;
    private UITweenScale m_TweenScaleSeedNum;
    private bool m_bShowBG = false;
    private Vector2 m_vAniNodePos;
    private Vector2 m_vAniNodeUnifiedPos;
    /// <summary>
    /// OnClose returns early while this is false; OnEnter, MiniGameOpt.OnClickBox and the confirm
    /// state's OnLeave set it back to true.
    /// </summary>
    public static bool canClose = true;

    /// <summary>
    /// Entry point: stores the id and sends getMiniGame. The reply is handled in OnNetEvent, which
    /// queues the assets and hands this state's name to GameStateDownload. An id of 0 sends
    /// nothing.
    /// </summary>
    public static void OpenMiniGame(int id)
    {
        GameStateMiniGame pMy = Facade.Instance.stateManager.GetState(StateName) as GameStateMiniGame;
        pMy.m_nMiniGameID = id;
        pMy.ReqMiniGameData();
    }

    public static MiniGameVO miniGameVO
    {
        get
        {
            GameStateMiniGame pMy = Facade.Instance.stateManager.GetState(StateName) as GameStateMiniGame;
            return pMy.m_miniGameVO;
        }
        set
        {
            GameStateMiniGame pMy = Facade.Instance.stateManager.GetState(StateName) as GameStateMiniGame;
            pMy.m_miniGameVO = value;
            MiniGameVO vo = pMy.m_miniGameVO;
            // The reward won comes in slot 0 and is swapped into the server's 1-based chosen
            // position, the chest that was opened; e.g. position 3 swaps reward[2] with reward[0].
            // Position 1, 0 or out of range leaves the array as it is.
            int index = vo != null ? vo.position - 1 : 0; // 将提交的选项移动到默认的第一个
            if (vo != null && vo.reward != null && index > 0 && index < vo.reward.Length)
            {
                JObject tempReward = vo.reward[index];
                vo.reward[index] = vo.reward[0];
                vo.reward[0] = tempReward;
            }
        }
    }

    /// <summary>
    /// Returns 0 while no vo has arrived; the value is part of the token texture name, e.g. id 4
    /// and type 2 give miniGameToken_4_2.
    /// </summary>
    public static int miniGameType
    {
        get
        {
            GameStateMiniGame pMy = Facade.Instance.stateManager.GetState(StateName) as GameStateMiniGame;
            if (pMy.m_miniGameVO == null)
            {
                return 0;
            }
            return pMy.m_miniGameVO.type;
        }
    }

    public static int miniGameID { 
        get
        {
            GameStateMiniGame pMy = Facade.Instance.stateManager.GetState(StateName) as GameStateMiniGame;
            return pMy.m_nMiniGameID;
        }

        // Keeps the id and the text-key suffix in step; writing m_nMiniGameID directly, as
        // OpenMiniGame does, leaves the suffix unchanged.
        set
        {
            GameStateMiniGame pMy = Facade.Instance.stateManager.GetState(StateName) as GameStateMiniGame;
            pMy.m_nMiniGameID = value;
            pMy.m_suffix = value.ToString();
        }
    }

    public static string minisuffix
    {
        get
        {
            GameStateMiniGame pMy = Facade.Instance.stateManager.GetState(StateName) as GameStateMiniGame;
            return pMy.m_suffix;
        }
    }

    /// <summary>
    /// m_DataLink is created in OnEnter, so this depends on the screen having been entered at least
    /// once.
    /// </summary>
    public static void ResetOpt()
    {
        GameStateMiniGame pMy = Facade.Instance.stateManager.GetState(StateName) as GameStateMiniGame;
        pMy.m_DataLink.Reset();
    }

    /// <summary>
    /// Creates the store that OnNetEvent fills and that the bound nodes read from.
    /// </summary>
    public override void Initialize()
    {
        m_miniGameDS                = CreateDataStoreClass<MiniGameVO>(MiniGameDataStore);
    }

    /// <summary>
    /// Returning false here keeps the state underneath visible behind this one.
    /// </summary>
    public override bool HidePrevious { get { return false; } }

    /// <summary>
    /// Runs when a state pushed on top, such as the confirm dialog, is popped, so the menu and
    /// background get adjusted again.
    /// </summary>
    protected override void OnContinued(string prevID)
    {
        SetMenu();
    }

    /// <summary>
    /// Returns true for the two replies this state handles and false for anything else.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        switch(id)
        {
            case "getMiniGame":
                // Assigning through the property, not the field, so the reward won is swapped to
                // the chosen slot before the store is updated and the bound nodes refresh.
                miniGameVO = JSON.ParseObject <MiniGameVO>(data.ToString());
                // Writing the store with an empty path replaces the whole value, so every node
                // bound to a path inside it sees the new vo.
                GetDataStore(MiniGameDataStore).SetValue(string.Empty, m_miniGameVO);
                // Assets to fetch before the screen is built; OnEnter loads the same background,
                // token and box paths.
                List<string> resList = new List<string>();
                string loadingRes = MiniGameOTAPath + "miniGameBG_" + miniGameID.ToString();
                resList.Add(loadingRes);
                loadingRes = MiniGameOTAPath + "miniGameToken_" + miniGameID.ToString() + "_" + miniGameType.ToString();
                resList.Add(loadingRes);
                loadingRes = MiniGameOTAPath + "miniGameBox_" + miniGameID.ToString();
                resList.Add(loadingRes);
                // The banner image is only queued when the reply has a banner object carrying an
                // imgID.
                JToken bannerData = data.SelectToken("banner");
                if (bannerData != null && bannerData.SelectToken("imgID") != null)
                {
                    int imageID = bannerData.Value<int>("imgID");
                    loadingRes = "ArtOTA/PortraitAD/" + imageID.ToString();
                    resList.Add(loadingRes);
                }
                GameStateDownload.PushState(GameStateMiniGame.StateName, null, resList);
                return true;
            case "playMiniGame":
                miniGameVO = JSON.ParseObject<MiniGameVO>(data.ToString());
                DataStoreClass<MiniGameVO> store = GetDataStore(MiniGameDataStore) as DataStoreClass<MiniGameVO>;
                store.SetValue(string.Empty, m_miniGameVO);
                // The index is not used: with a vo, the chest to open is taken from its position.
                m_DataLink.OnSelecScuess(m_miniGameVO, 0);
                return true;

            default: return false;
        }
    }

    /// <summary>
    /// Builds the screen from data already in the store. The images load asynchronously and each
    /// one only appears when its load succeeds.
    /// </summary>
    protected override void OnEnter(object data)
    {
        canClose = true;
        UIScreen screen = CreateScreen(StateName);

        UINode bgNode = screen.GetUINode("miniGameBK");
        LoadImage(MiniGameOTAPath + "miniGameBG_" + m_nMiniGameID.ToString(), bgNode);

        m_miniGameToken = screen.GetUINode("miniGameToken");
        // The same token texture is loaded into three nodes: the token counter, the cost icon and
        // the flying animation copy.
        LoadImage(MiniGameOTAPath + "miniGameToken_" + m_nMiniGameID.ToString() + "_" + miniGameType.ToString(), m_miniGameToken);

        UINode costTokenNode = screen.GetUINode("miniGameCostToken");
        LoadImage(MiniGameOTAPath + "miniGameToken_" + m_nMiniGameID.ToString() + "_" + miniGameType.ToString(), costTokenNode);

        UINode closeBtnNode             = screen.GetUINode("Close_Btn");
        UIEventListener listener        = UIEventListener.Get(closeBtnNode.gameObject);
        listener.onClick                = OnClose;

        UINode tipNode = screen.GetUINode("tipNode");
        tipNode.SetData(StringUtil.GetString("mg.harvestMain.desc" + m_suffix));

        // Gacha AD
        UIReference gachaADRefNode = screen.GetUINode("gachaAD") as UIReference;
        // The portrait ad is driven by the "banner" path of the mini-game store.
        UIDataLinkPortraitAD.Link(gachaADRefNode.refObject, GameStateMiniGame.MiniGameDataStore, "banner");

        UINode costInfo = screen.GetUINode("cose_Info");
        m_seedNum = screen.GetUINode("ID_Cost");
        m_TweenScaleSeedNum = m_seedNum.GetComponent<UITweenScale>();
        UINode costNum = screen.GetUINode("cose_num");
        UINode iconNode = screen.GetUINode("ID_ResIcon");
        // The callback recomputes the play button text, cost, colour and icon from the token
        // count, the vo and the gem total, and it is tied to the mini-game, inventory and
        // playerinfo stores.
        UIGeneralCallbackForDSs.Link(costInfo, 
        () => 
        {
            if (m_miniGameVO == null)
            {
                return;
            }
            int currentUseToken = PropertyUtil.GetItemCount((int)ITEM_SUBTYPE.ITEM_MINIGAME_TOKEN_001);
            string buttonText = "mg.harvestMain.oneplay";
            // Example: with a cost of 3 tokens, owning 5 shows free play and a cost of 3; owning 2
            // with a gem cost of 50 and 30 gems shows 50 in red and sets m_openGems.
            if (currentUseToken >= m_miniGameVO.token)
            {
                buttonText = "mg.harvestMain.freeplay";
            }
            costInfo.SetData(StringUtil.GetString(buttonText));

            int needGems = m_miniGameVO.gems;
            int myGems = PlayerInfoUtil.gems;
            // 如果有小游戏币，免费投入小游戏币，否则消耗宝石
            if (currentUseToken >= m_miniGameVO.token)
            {
                costNum.SetData(m_miniGameVO.token.ToString());
                m_openGems = false;
            }
            else
            {
                costNum.SetData(needGems.ToString());
                // With enough tokens m_openGems is always false, so a gem shortage only counts
                // when gems are the payment.
                m_openGems = myGems < needGems;
            }
            UIHelper.SetLabelColor(costNum, m_openGems ? "red" : "general");

            // 设置投入图标
            if (currentUseToken >= m_miniGameVO.token)
            {
                iconNode.gameObject.SetActive(false);
                costTokenNode.gameObject.SetActive(true);
            }
            else
            {
                iconNode.gameObject.SetActive(true);
                costTokenNode.gameObject.SetActive(false);
                UIReference refer = iconNode as UIReference;
                refer.refObject.SetData(PropertyUtil.GetPurchaseIcon((int)ITEM_TYPE.SYS_GEM, (int)ITEM_SUBTYPE.ITEM_GEM_NORMAL));
            }
            // The counter shows the tokens owned, not the cost.
            m_seedNum.SetData(currentUseToken);
        },
        MiniGameDataStore, "inventory", "playerinfo");

        UINode optionsParent        = screen.GetUINode("ID_Option");
        // Wraps the option chests; NetEvent and ResetOpt reach them through this field.
        m_DataLink                  = MiniGameOptionDataLink.Link(optionsParent);

        m_aniTokenNode              = screen.GetUINode("aniToken");
        // Saved before the node is hidden so ResetAniNode can restore both the pixel and unified
        // position.
        m_vAniNodePos               = m_aniTokenNode.position;
        m_vAniNodeUnifiedPos        = m_aniTokenNode.unifiedPosition;
        m_aniTokenNode.gameObject.SetActive(false);
        LoadImage(MiniGameOTAPath + "miniGameToken_" + m_nMiniGameID.ToString() + "_" + miniGameType.ToString(), m_aniTokenNode);

        SetMenu();

        // The mask is pushed first so it sits under the main screen; OnLeave pops both with two
        // PopScreen calls.
        UIScreen uiMaskScreen = CreateScreen(UIConsts.Name.ScreenMask);
        PushScreen(uiMaskScreen, UIConsts.ModuleID.MINIGAME);
        PushScreen(screen, UIConsts.ModuleID.MINIGAME);
    }

    /// <summary>
    /// Called from the confirm state's OnOK after a reward is taken.
    /// </summary>
    public static void PlayTokenAni()
    {
        GameStateMiniGame pMy = Facade.Instance.stateManager.GetState(StateName) as GameStateMiniGame;
        pMy.TokenAni();
    }

    /// <summary>
    /// Shows the flying token again at full scale and at its saved start position, undoing the
    /// previous flight.
    /// </summary>
    private void ResetAniNode()
    {
        if (null == m_aniTokenNode)
        {
            return;
        }
        m_aniTokenNode.gameObject.SetActive(true);
        m_aniTokenNode.scaleSize = Vector2.one;
        m_aniTokenNode.position = m_vAniNodePos;
        m_aniTokenNode.unifiedPosition = m_vAniNodeUnifiedPos;
    }

    /// <summary>
    /// Flies the token copy to the counter in 0.3 seconds while scaling it to the counter's width;
    /// e.g. a 60-wide counter and a 120-wide copy give a scale of 0.5.
    /// </summary>
    public void TokenAni()
    {
        if (null == m_aniTokenNode || null == m_miniGameToken)
        {
            return;
        }
        ResetAniNode();
        UITweenPosition.Begin(m_aniTokenNode.gameObject, 0.3f, new Vector4(m_miniGameToken.position.x, m_miniGameToken.position.y, 
            m_miniGameToken.unifiedPosition.x, m_miniGameToken.position.y));
        float scaleSize = m_miniGameToken.size.x / m_aniTokenNode.size.x;
        UITweenScale tweenScal = UITweenScale.Begin(m_aniTokenNode.gameObject, 0.3f, new Vector2(scaleSize, scaleSize));
        // When the scale tween ends, the copy is hidden and the seed number's scale tween is
        // replayed from the start as a pulse.
        tweenScal.finishedFunction = () =>
        {
            m_aniTokenNode.gameObject.SetActive(false);
            if (null != m_TweenScaleSeedNum)
            {
                m_TweenScaleSeedNum.ResetToBeginning();
                m_TweenScaleSeedNum.PlayForward();
            }
        };
    }

    /// <summary>
    /// Acts only when the chrome state exists but is hidden: the menu and chat states are disabled
    /// and the home background is activated.
    /// </summary>
    void SetMenu()
    {
        GameState chrome = GetState(GameStateChrome.StateName);
        if ( chrome != null && !chrome.isShow )
        {
            DisableState(GameStateMenu.StateName);
            DisableState(GameStateChatDialoge.StateName);
            ActiveState(GameStateBackground.StateName, GameStateBackground.BackgroundHomeData, true);
        }
    }

    /// <summary>
    /// Two pops, matching the mask and main screen pushed in OnEnter.
    /// </summary>
    protected override void OnLeave()
    {
        PopScreen(UIConsts.ModuleID.MINIGAME);
        PopScreen(UIConsts.ModuleID.MINIGAME);
    }

    /// <summary>
    /// Goes to the chrome state when it exists but is hidden, otherwise simply pops this state.
    /// </summary>
    void OnClose(GameObject obj)
    {
        if(!canClose)
        {
            return;
        }
        GameState chrome = GetState(GameStateChrome.StateName);
        if ( chrome != null && !chrome.isShow )
        {
            GotoState(GameStateChrome.StateName, null, true);
        }
        else
        {
            PopState();
        }
    }

    void ReqMiniGameData()
    {
        if (0 == m_nMiniGameID)
        {
            return;
        }
        Request request = GetRequest("getMiniGame");
        request.AddData("gameId", m_nMiniGameID);
        SendRequest(request);
    }

    /// <summary>
    /// nSelect is 1-based, as MiniGameOpt passes its index plus one; the server's playMiniGame
    /// reply carries it back as position.
    /// </summary>
    public void PlayMiniGame(int nSelect)
    {
        Request request = GetRequest("playMiniGame");
        request.AddData("gameId", m_nMiniGameID);
        request.AddData("position", nSelect);
        SendRequest(request);
    }

    /// <summary>
    /// Starts the load without waiting on it; callers cannot tell when or whether the texture
    /// arrives.
    /// </summary>
    public static void LoadImage(string path, UINode node)
    {
        Coroutines.Run(SetImage(path, node));
    }

    /// <summary>
    /// Does nothing unless the node is a UITexture, and keeps the old texture if the load yields
    /// nothing.
    /// </summary>
    public static IEnumerator SetImage(string path, UINode node)
    {
        UITexture image = node as UITexture;
        if (null == image)
        {
            yield break;
        }
        RENNOTO.Node<Texture2D> tempNode = new RENNOTO.Node<Texture2D>(); ;
        yield return Coroutines.Run(CoreOTA.GetInstance().Load<Texture2D>(path, string.Empty, tempNode));
        if (tempNode.data != null)
        {
            image.texture = tempNode.data;
        }
    }

    /// <summary>
    /// The callback runs only after the prefab has loaded and been attached; if the load fails it
    /// never runs.
    /// </summary>
    public static void LoadPerfab(string path, UINode node, System.Action ac)
    {
        Coroutines.Run(SetPerfab(path, node, ac));
    }

    public static IEnumerator SetPerfab(string path, UINode node, System.Action ac)
    {
        if (null == node)
        {
            yield break;
        }
        RENNOTO.Node<GameObject> rewardNode = new RENNOTO.Node<GameObject>(); ;
        yield return Coroutines.Run(CoreOTA.GetInstance().Load<GameObject>(path, string.Empty, rewardNode));
        GameObject boxPrefab = rewardNode.data;
        if (null == boxPrefab)
        {
            yield break;
        }
        GameObject obj = GameObject.Instantiate(boxPrefab) as GameObject;
        // Both the transform parent and the UINode parent are set, then the instance is centred at
        // unified (0.5, 0.5) with no pixel offset.
        obj.transform.parent = node.gameObject.transform;
        UINode tempNode = obj.GetComponent<UINode>();
        tempNode.position = Vector2.zero;
        tempNode.unifiedPosition = new Vector2(0.5f, 0.5f);
        tempNode.parent = node;

        if (ac != null)
        {
            ac();
        }
    }
}

/// <summary>
/// Result dialog after a chest is opened: with true it shows the reward with keep and discard
/// buttons, with false the info panel that follows a discard. The server replies to keep and
/// discard are handled here.
/// </summary>
public class GameStateMiniGameConfirm : GameState
{
    public const string     StateName = "miniGameConfirm";
    public override string  id { get { return GameStateMiniGameConfirm.StateName; } }
    private UINode          m_rewardNode;
    private UINode          m_infoNode;
    private UINode          m_titleNode;
    private UINode          m_InfoTipNode;
    private UIReference     m_rewardRef;
    private UINode          m_Desp;
    private UINode          m_tokenNode;
    private UIGeneralCallbackForDSs m_infoLink;

    public override void Initialize()
    {
    }

    public override bool HidePrevious { get { return false; } }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch(id)
        {
        case "dismissReward":
            {
                // Assigned through the static property so the reward won is swapped into the
                // opened slot again before the store is written.
                GameStateMiniGame.miniGameVO = JSON.ParseObject<MiniGameVO>(data.ToString());
                DataStoreClass<MiniGameVO> store = GetDataStore(GameStateMiniGame.MiniGameDataStore) as DataStoreClass<MiniGameVO>;
                store.SetValue(string.Empty, GameStateMiniGame.miniGameVO);
                // The store is updated whether or not the dialog is shown; the screen is only
                // changed while it is.
                if (isShow)
                {
                    // After a discard the chests are reset and the dialog switches to the info
                    // panel rather than closing.
                    GameStateMiniGame.ResetOpt();
                    ShowAward(false); 
                }
            }
            return true;
        case "keepReward":
			{
                GameStateMiniGame.miniGameVO = JSON.ParseObject<MiniGameVO>(data.ToString());
                DataStoreClass<MiniGameVO> store = GetDataStore(GameStateMiniGame.MiniGameDataStore) as DataStoreClass<MiniGameVO>;
                store.SetValue(string.Empty, GameStateMiniGame.miniGameVO);
                if (isShow)
                {
                    // After a keep the dialog closes, the chests are reset, and an OK-only dialog
                    // shows the game's keep text.
                    PopState();
                    GameStateMiniGame.ResetOpt();
                    string content = StringUtil.GetString("mg.harvestKeep.desc" + GameStateMiniGame.minisuffix);
                    ConfirmDialogeData cdData = new ConfirmDialogeData(content, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
                    PushState(GameStateConfirmDialoge.StateName, cdData);
                }
            }
                    
            return true;
        default: return false;
        }
    }


    protected override void OnEnter(object data)
    {
        // The enter data must be a boxed bool; it picks the reward view or the info view.
        bool bReward = (bool)data;

        UIScreen screen             = CreateScreen("MiniGameConfirm");
        m_tokenNode                 = screen.GetUINode("miniGameToken");
        m_rewardNode                = screen.GetUINode("awardPanel");
        m_infoNode                  = screen.GetUINode("tipPanel");
        m_titleNode                 = screen.GetUINode("titleLabel");
        m_InfoTipNode               = screen.GetUINode("infotip");
        m_rewardRef                 = screen.GetUINode("awardref") as UIReference;
        m_Desp                      = screen.GetUINode("rewardDesp");
        UINode rewardTipNode        = screen.GetUINode("rewardTip");
        rewardTipNode.SetData(StringUtil.GetString("mg.harvestReceive.disclaimer" + GameStateMiniGame.minisuffix));

        // Shows how many plays remain until the next free one. Since % binds tighter than -, a
        // cost of 3 with 7 owned gives 3 - 1 = 2, and 6 owned gives 3.
        UIGeneralCallbackForDSs.Link(m_InfoTipNode, 
        () => 
        {
            if (GameStateMiniGame.miniGameVO == null)
            {
                return;
            }
            int currentUseToken = PropertyUtil.GetItemCount((int)ITEM_SUBTYPE.ITEM_MINIGAME_TOKEN_001);
            int remindPlay = GameStateMiniGame.miniGameVO.token - currentUseToken % GameStateMiniGame.miniGameVO.token;
            string str = StringUtil.GetString("mg.harvestDismiss.desc" + GameStateMiniGame.minisuffix, remindPlay.ToString());
            m_InfoTipNode.SetData(str);
        },
        GameStateMiniGame.MiniGameDataStore, "inventory");

        UINode saveNode             = screen.GetUINode("savebtn");
        UIEventListener listener1   = UIEventListener.Get(saveNode.gameObject);
        listener1.onClick           = OnKeepReward;

        UINode cancelNode           = screen.GetUINode("cancelbtn");
        UIEventListener listener2   = UIEventListener.Get(cancelNode.gameObject);
        listener2.onClick           = OnDiscardReward;

        UINode okNode               = screen.GetUINode("okbtn");
        UIEventListener listener3   = UIEventListener.Get(okNode.gameObject);
        listener3.onClick           = OnOK;

        UIScreen uiMaskScreen       = CreateScreen(UIConsts.Name.ScreenMask);
        // The panel is chosen before the screens are pushed, so the first frame shows the right
        // view.
        ShowAward(bReward);
        PushScreen(uiMaskScreen, UIConsts.ModuleID.MINIGAME);
        PushScreen(screen, UIConsts.ModuleID.MINIGAME);
    }

    /// <summary>
    /// With true and a position above 0, binds the reward at position - 1 and fills the title and
    /// description from its type; with false, refreshes the info tip and shows the token image.
    /// </summary>
    void ShowAward(bool bRward)
    {
        if (bRward)
        {
            m_rewardNode.gameObject.SetActive(true);
            m_infoNode.gameObject.SetActive(false);
            if (GameStateMiniGame.miniGameVO != null && GameStateMiniGame.miniGameVO.position > 0)
            {
                // The reward is bound through the store path with the 1-based position turned into
                // an index: the opened chest's slot, where the miniGameVO setter put the reward won.
                CommonItemDataLink.Link(m_rewardRef.refObject, GameStateMiniGame.MiniGameDataStore, "reward[" + (GameStateMiniGame.miniGameVO.position - 1).ToString() + "]", false);
                JObject rewardData = GameStateMiniGame.miniGameVO.reward[GameStateMiniGame.miniGameVO.position - 1];
                if (rewardData != null)
                {
                    JToken subTypeToken = rewardData.SelectToken("subType");
                    int type = rewardData.Value<int>("type");
                    int subType = 0;
                    // Accepts both "subType" and "subtype" keys; with neither, subType stays 0.
                    if (rewardData.SelectToken("subType") != null)
                    {
                        subType = rewardData.Value<int>("subType");
                    }
                    else if (rewardData.SelectToken("subtype") != null)
                    {
                        subType = rewardData.Value<int>("subtype");
                    }
                    // Items take name and description from keys built from subType; cards take the
                    // name from subType and the description from extra.skillId. Any other type
                    // leaves the title and description as they were.
                    if (type == (int)ITEM_TYPE.SYS_ITEM)
                    {
                        m_titleNode.SetData(StringUtil.GetString("item.name." + subType));
                        m_Desp.SetData(StringUtil.GetString("item.desc." + subType));
                    }
                    else if (type == (int)ITEM_TYPE.SYS_CARD)
                    {
                        m_titleNode.SetData(StringUtil.GetString("card.name." + subType));
                        int skillID = 0;
                        JToken cardData = rewardData.SelectToken("extra");
                        if (cardData != null)
                        {
                            skillID = cardData.Value<int>("skillId");

                            // The bracketed colour tag wraps only the skill label; the skill name
                            // follows on the same line and its description on the next.
                            string desc = "[FDCC90]" + StringUtil.GetString("common.card.skill.labelColon") + "[-]  " + StringUtil.GetString("skill.name." + skillID) + "\n";
                            desc += StringUtil.GetString("skill.desc." + skillID);
                            m_Desp.SetData(desc);
                        }
                    }
                }
            }
        }
        else
        {
            // Sync makes the remaining-plays text recompute before the info panel appears.
            UIGeneralCallbackForDSs.Sync(m_InfoTipNode);
            m_rewardNode.gameObject.SetActive(false);
            m_infoNode.gameObject.SetActive(true);
            m_titleNode.SetData(StringUtil.GetString("mg.harvestDismiss.title" + GameStateMiniGame.minisuffix));
            GameStateMiniGame.LoadImage(GameStateMiniGame.MiniGameOTAPath + "miniGameToken_" + GameStateMiniGame.miniGameID.ToString() + "_" + GameStateMiniGame.miniGameType.ToString(), m_tokenNode);
        }
    }

    /// <summary>
    /// Also lets the main screen close again once this dialog is gone.
    /// </summary>
    protected override void OnLeave()
    {
        PopScreen(UIConsts.ModuleID.MINIGAME);
        PopScreen(UIConsts.ModuleID.MINIGAME);
        GameStateMiniGame.canClose = true;
    }
 
    /// <summary>
    /// The reply arrives as keepReward in OnNetEvent, which closes the dialog.
    /// </summary>
    void OnKeepReward(GameObject obj)
    {
        Request request = GetRequest("keepReward");
        request.AddData("gameId", GameStateMiniGame.miniGameID);
        SendRequest(request);
    }

    /// <summary>
    /// The reply arrives as dismissReward in OnNetEvent, which switches the dialog to the info
    /// panel.
    /// </summary>
    void OnDiscardReward(GameObject obj)
    {
        Request request = GetRequest("dismissReward");
        request.AddData("gameId", GameStateMiniGame.miniGameID);
        SendRequest(request);
    }

    /// <summary>
    /// Flies a token onto the main screen's counter, then closes the dialog.
    /// </summary>
    void OnOK(GameObject obj)
    {
        GameStateMiniGame.PlayTokenAni();
        PopState();
    }
}

/// <summary>
/// One chest on the main screen. m_nIndex is the 0-based slot, matching reward[m_nIndex] in the
/// store and position - 1 from the server.
/// </summary>
public class MiniGameOpt
{
    private UITweenRotation m_tweenRota;
    private UITweenScale m_tweenScale;
    private UIReference m_rewardNode;
    private UINode m_aniNode;
    private int m_nIndex;
    /// <summary>
    /// Starts at 20 and is replaced by the x of the prefab's "Pos" child when that child exists.
    /// </summary>
    private float m_fOffset = 20.0f;
    private MiniGameOptionDataLink m_ParentLink;
    Animator m_animator;
    Animator m_cardAnimator; 
    Animator m_NewAni;

    /// <summary>
    /// Fired by an animation event on the box; reveals the reward, plays "showcard", and tells the
    /// parent link when that clip has finished.
    /// </summary>
    void ShowCard()
    {
        m_rewardNode.refObject.gameObject.SetActive(true);
        Coroutines.Run(PlayAni(m_cardAnimator, "showcard",
        () =>
        {
            if (null != m_ParentLink)
            {
                m_ParentLink.ShowCardOver();
            }
        }));
    }

    /// <summary>
    /// Binds the hidden reward view to its slot, then loads the box prefab; clicks are only wired
    /// after the prefab has loaded.
    /// </summary>
    public void Init(UINode parent, int nIndex, MiniGameOptionDataLink link)
    {
        m_ParentLink = link;
        m_nIndex = nIndex;
        m_rewardNode = parent.GetUINode("rewardref") as UIReference;
        m_rewardNode.refObject.gameObject.SetActive(false);
        m_cardAnimator = m_rewardNode.GetComponent<Animator>();
        CommonItemDataLink.Link(m_rewardNode.refObject, GameStateMiniGame.MiniGameDataStore, "reward[" + m_nIndex.ToString() + "]", false);
        m_aniNode = parent.GetUINode("ID_Ani");
        m_tweenRota = m_aniNode.gameObject.GetComponent<UITweenRotation>();

        GameStateMiniGame.LoadPerfab(GameStateMiniGame.MiniGameOTAPath + "miniGameBox_" + GameStateMiniGame.miniGameID.ToString(), m_aniNode,
        () =>
        {
            UINode ainimationNode = m_aniNode.GetUINode("playAni");
            m_animator = ainimationNode.GetComponent<Animator>();
            // The prefab may carry a "playAni" animator, a "box" child with its own animator, or
            // both; each route fires ShowCard through its AniEventTrigger.
            if (null != m_animator)
            {
                AniEventTrigger trigger = ainimationNode.GetComponent<AniEventTrigger>();
                trigger.SetTrigger(ShowCard);
            }
            Transform newBoxTrans = ainimationNode.gameObject.transform.Find("box");
            if (null != newBoxTrans)
            {
                m_NewAni = newBoxTrans.GetComponent<Animator>();
                AniEventTrigger trigger = newBoxTrans.GetComponent<AniEventTrigger>();
                trigger.SetTrigger(ShowCard);
            }
            Transform posTrans = ainimationNode.gameObject.transform.Find("Pos");
            if (null != posTrans)
            {
                // The x of the Pos child is used as the reward node's vertical position, keeping
                // its horizontal one.
                m_fOffset = posTrans.localPosition.x;
                m_rewardNode.position = new Vector2(m_rewardNode.position.x, m_fOffset);
            }

            UIEventListener listener        = UIEventListener.Get(m_aniNode.gameObject);
            listener.onClick                = OnClickBox;
        });
    }

    /// <summary>
    /// Ignores clicks until a vo exists and while its status is not 0; if the player must pay with
    /// gems and has too few, goes to payment instead.
    /// </summary>
    void OnClickBox(GameObject obj)
    {
        if (GameStateMiniGame.miniGameVO == null)
        {
            return;
        }
        if (GameStateMiniGame.miniGameVO.status != 0)
        {
            return;
        }
        if (GameStateMiniGame.IsOpenGems)
        {
            Module.Goto(ModuleName.PAYMENT);
            return;
        }
        GameStateMiniGame.canClose = true;
        GameStateMiniGame pMy = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
        // Sent 1-based, e.g. slot 0 becomes position 1.
        pMy.PlayMiniGame(m_nIndex + 1);
    }

    public void PlayShake()
    {
        m_tweenRota.ResetToBeginning();
        m_tweenRota.PlayForward();
    }

    /// <summary>
    /// Returns the chest to closed: the reward is hidden, the legacy animator is held at the start
    /// of "minigame_ani" with speed 0, and the newer one plays "idle" with open set to 0.
    /// </summary>
    public void Reset()
    {
        if (null != m_rewardNode)
        {
            m_rewardNode.refObject.gameObject.SetActive(false);
        }
        if (null != m_aniNode)
        {
            m_aniNode.gameObject.SetActive(true);
        }
        if (null != m_animator)
        {
            m_animator.Rebind();
            m_animator.Play("minigame_ani");
            m_animator.speed = 0f;
        }
        if (null != m_NewAni)
        {
            m_NewAni.Rebind();
            m_NewAni.Play("idle");
            m_NewAni.speed = 1f;
            m_NewAni.SetInteger("open", 0);
        }
    }

    /// <summary>
    /// Rebinds the slot first because the store may have changed since Init. The callback runs when
    /// the legacy clip ends, or after a fixed timeout of 1000 for the newer animator.
    /// </summary>
    public void PlayBoxEffect(System.Action ac)
    {
        CommonItemDataLink.Link(m_rewardNode.refObject, GameStateMiniGame.MiniGameDataStore, "reward[" + m_nIndex.ToString() + "]", false);
        if (null != m_animator)
        {
            Coroutines.Run(PlayAni(m_animator, "minigame_ani", ac));
        }
        if (null != m_NewAni)
        {
            m_NewAni.speed = 1f;
            m_NewAni.SetInteger("open", 1);
            Coroutines.SetTimeout(()=>
            {
                if (ac != null)
                {
                    ac();
                }
            }, 1000);
        }
    }

    /// <summary>
    /// Restarts the clip at time 0 and waits one frame so the state info refers to it, then polls
    /// each frame until normalizedTime passes 1. The callback runs at most once, and the loop ends
    /// quietly if the animator is destroyed, since Unity's == treats destroyed objects as null.
    /// </summary>
    private IEnumerator PlayAni(Animator ani, string name, System.Action ac)
    {
        if (null == ani)
        {
            yield break;
        }
        ani.Rebind();
        ani.speed = 1f;
        ani.Play(name, 0, 0);
        yield return null;
        while (true)
        {
            if (null == ani)
            {
                yield break;
            }
            if (ani.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
            {
                if (ac != null)
                {
                    ac();
                }
                break;
            }
            else
            {
                yield return null;
            }
        }
    }
}
