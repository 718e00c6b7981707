/*
 * Runs the chat dialog as a game state. It builds the screen, opens a ChatSocket using connection
 * data from the "login" data store, and on each update moves at most one incoming message from the
 * active channel (global or alliance) into a static queue of at most 30. From that queue it
 * rebuilds two data stores: the full message list and a two-line message bar. Outgoing text
 * reaches doActualSend, which rate-limits it, from the editor UIInput, from native keyboard
 * results (handleResut) or from Android chat bar actions (handleAndroidAction). Socket status and
 * channel names arrive through handleAction. Status changes toggle the input and schedule
 * reconnects, and channel names drive the tab choice in OnChannelUpdate. Opening and closing the
 * content panel chains two position tweens through finishedFunction; outside the editor tweenInput
 * is dropped in OnEnter, so on Android the native chat bar stands in for the input tween.
 */
using System;
using System.Collections.Generic;
using FC;
using FC.DS;
using FC.Net;
using FC.State;
using FC.UI;
using RENNOTO;
using PrivetorLab.Core;
using PrivetorLab.Input;
using PrivetorLab.Net;
using Newtonsoft.Json.Linq;
using UnityEngine;
using PrivetorLab.Util;
using PrivetorLab.NewInput;


/// <summary>
/// HidePrevious reports false and IsStatic true. The class is also the native input target
/// (handleResut) and the action handler (handleAction) that the socket and the chat bar report back
/// to.
/// </summary>
class GameStateChatDialoge : GameState,PrivetorLab.NewInput.IKInputTarget,IActionHandler
{
    public const bool TEST_ALLIANCE_CHAT = true;

    public const bool USE_IOS_INPUT = true;
    public const String StateName = "ChatDialoge";
    public const String DataStore_ChatContent = "DataStoreChatContent";
    public const String DataStore_MessageBar = "DataStoreMessageBar";

    /// <summary>
    /// Passed to KChatBarMgr.SetMaxChars as the character limit of the Android chat bar.
    /// </summary>
    public const int MaxChatNum = 140;
    /// <summary>
    /// Capacity of each message queue; OnUpdate drops the oldest entry once a queue holds this
    /// many.
    /// </summary>
    private const int MaxChatItemNum = 30;
    private const int MaxChatItemInOnePage = 3; //如果只有1、2行那么显示在panel的顶部  
    /// <summary>
    /// doActualSend compares with a strict greater-than, so a send needs FC.Time.Since to report at
    /// least 2.
    /// </summary>
    private const int ChatIntervalTime = 1; // 发消息的时间间隔为1秒

    /// <summary>
    /// Set to FC.Time.Now in OnEnter, so a send made right after entering is also throttled.
    /// </summary>
    private int lastChatTime = 0; // 上次发消息的时间


    private ChatSocket socket;

    private UITweenPosition tweenInput = null;
    private UITweenPosition tweenContent = null;
    private UINode chatContentListNode = null;
    private UIGrid chatContentGrid;
    private UIPanel chatContentPanel;

    private UINode messageListNode = null;


    private UINode globalPanel;
    private UINode alliancePanel;
    private UIButton globalBtn;
    private UIButton allianceBtn;
    private bool isChatContentShow_ = false;
    /// <summary>
    /// The setter also shows or hides the close button, so that button is visible only while the
    /// content panel is out.
    /// </summary>
    private bool isChatContentShow
    {
        get { return isChatContentShow_; }
        set
        {
            isChatContentShow_ = value;
            if (closeBtn != null)
                closeBtn.gameObject.SetActive(isChatContentShow_);
        }
    }

    private String DefaultStr = string.Empty;
    private String DisconnectedTipStr = string.Empty;
    private UINode closeBtn = null;
    private ChatContentItemList chatItemList;
    private ChatContentItemList barItemList;
    private UILabel chatContentLable;

    private UIInput chatContentInput;

    private UIPanel ContainerNotAd=null;

    /// <summary>
    /// Set true by iosKeyBoardPositionChanged and false on IME_CLOSE; OnClickSendBtn reads it to
    /// choose between the label text and realChatStr.
    /// </summary>
    bool keyBoardIsShow = false ;

    ChatIOSInput iosInput ;
    UIScreen root;

    /// <summary>
    /// Static, so it outlives the state. OnLeave stores the active tab here, and OnChannelUpdate
    /// reopens the alliance tab only if an alliance channel exists.
    /// </summary>
    protected static bool lastIsGlobal = true;

    public override string id
    {
        get { return StateName; }
    }

    public override bool HidePrevious
    {
        get { return false; }
    }

    public override bool IsStatic
    {
        get { return true; }
    }

	/// <summary>
	/// Both subscriptions end in OnStateActive, which decides whether the Android chat bar is
	/// shown.
	/// </summary>
	public override void Initialize ()
	{
        FC.Facade.Instance.stateManager.emitter.On<String>("EventStateActive", OnStateActive);
        
        FC.Facade.Instance.emitter.On<bool>("OnLoading", OnLoadingChange);
            
	}
    public override void Dispose()
    {
        base.Dispose();

    }

    /// <summary>
    /// True means the global tab is active. This selects the queue OnUpdate pops and fills, the
    /// queue the UI is built from, and the channel SendGroupMessage targets.
    /// </summary>
    bool bGlobalIsShow = true;
    /// <summary>
    /// Filled from ChatMgr.ACTION_AC_GROUPS; until then both names are empty strings, and those are
    /// what OnUpdate passes to PopMsg.
    /// </summary>
    string ch_Global = string.Empty;
    string ch_Alliance = string.Empty;
    protected override void OnContinued(string prevID)
    {
        SetMenuAndBackground();
    }
    /// <summary>
    /// InitSocket reads "disable_chat" from this flag to skip creating the socket.
    /// </summary>
    KFlag<Boolean> flag = BaseFlag.GetInstance<Boolean>("global");
    /// <summary>
    /// The tab click handlers act only when the tab actually changes, so bGlobalIsShow is first set
    /// to the opposite value to force the switch and the refresh. Example: ch_Alliance non-empty
    /// and lastIsGlobal false means bGlobalIsShow is set true, onClickAllianceBtn switches it to
    /// false, and the alliance list is redrawn.
    /// </summary>
    protected void OnChannelUpdate()
    {
        // While the state is hidden, the channel names are only stored; OnEnter calls this again
        // to apply them.
        if (!isShow)
        {
            return;
        }
        bool isValidated = !string.IsNullOrEmpty(ch_Alliance);
        globalPanel.gameObject.SetActive(isValidated);
        alliancePanel.gameObject.SetActive(isValidated);

        if (isValidated && !lastIsGlobal)
        {
            bGlobalIsShow = true;
            onClickAllianceBtn(allianceBtn.gameObject);
        }
        else
        {
            bGlobalIsShow = false;
            onClickGlobalBtn(globalBtn.gameObject);
        }
    }



    /// <summary>
    /// Builds the screen, wires the buttons and layout, then starts the socket and data stores, and
    /// finally applies the channel. registerDataStore and the item lists must exist before
    /// OnChannelUpdate, because the refresh it triggers reads the stores and clears the lists.
    /// </summary>
    protected override void OnEnter(object data)
    {
        // During FTE the state disables itself before root is created; OnLeave checks for a null
        // root in this case.
        if (GameStateFTE.IsInFte)
        {
            // disable
            GameState.DisableState(StateName);
            return;
        }
        KDebug.LogError("Chat On Enter ........ ");
        root = base.CreateScreen(StateName);
        root.click = false;
        SetMenuAndBackground();
        // Screen group 17 is the same group that OnLeave clears.
        PushScreen(root, 17);
        isChatContentShow = false;

        globalPanel = root.GetUINode("GlobalPanel");
        alliancePanel = root.GetUINode("AlliancePanel");
        globalBtn = root.GetUINode("GlobalBtn") as UIButton;
        UIEventListener.Get(globalBtn.gameObject).onClick = onClickGlobalBtn;

        allianceBtn = root.GetUINode("AllianceBtn") as UIButton;
        UIEventListener.Get(allianceBtn.gameObject).onClick = onClickAllianceBtn;
        // The selected tab shows its disabledSprite and the other tab its pressedSprite. Global
        // starts selected, so the alliance button starts with pressedSprite.
        allianceBtn.sprite = allianceBtn.pressedSprite;
        bGlobalIsShow = true;

        UINode inputTween = root.GetUINode("InputAnim");
        tweenInput = inputTween.GetComponent<UITweenPosition>();
        tweenInput.enabled = false;

        UINode contentTween = root.GetUINode("ChatDialogContent");
        tweenContent = contentTween.GetComponent<UITweenPosition>();
        tweenContent.enabled = false;
        // The content tween's target lies one full screen height below, so the panel slides by
        // exactly the screen height.
        float offset = -(root.size.y);
        Vector4 to = new Vector4(0, offset, 0, 1);
        tweenContent.to = to;

        var chatBtn = root.GetUINode("ChatBtn");

        var click = UIEventListener.Get(chatBtn.gameObject);
        click.onClick = OnClickChatBtn;  //进入聊天室

        closeBtn = root.GetUINode("CloseBtn");
        click = UIEventListener.Get(closeBtn.gameObject);
        click.onClick = OnClickCloseBtn; //退出聊天室

        closeBtn.gameObject.SetActive(isChatContentShow);

        // 发送按钮
        var sendBtn = root.GetUINode("SendBtn");
        click = UIEventListener.Get(sendBtn.gameObject);
        click.onClick = OnClickSendBtn;

        // The original position is saved so IME_CLOSE can put the container back after the
        // keyboard has shifted it.
        ContainerNotAd = root.GetUINode("ContainerNotAd") as UIPanel;
        containerOrigiPos = ContainerNotAd.position;

        chatContentListNode = root.GetUINode("ChatMessageList");

        chatContentGrid = chatContentListNode as UIGrid;
        chatContentGrid.count = 0;

        chatGridOrigiPos = chatContentGrid.position;


        chatContentLable = root.GetUINode("ChatValueLabel") as UILabel;
        chatContentInput = root.GetUINode("InputPanel").GetComponent<UIInput>();
        DefaultStr = StringUtil.GetString("chat.Input.Limit_Tip");
        DisconnectedTipStr = StringUtil.GetString("chat.Input.Connect_Tip");

        // Outside the editor the native chat bar replaces the NGUI input. tweenInput is dropped,
        // which is why the click guards later let only Android through, and entered is set so that
        // OnStateActive does work.
        if (!UnityEngine.Application.isEditor)
        {
            // bar相关
            barSize = (int)ContainerNotAd.size.x;

            KChatBarMgr.DefaultToggle = true;
            KChatBarMgr.setChatType("chatbar_toggle");
            KChatBarMgr.setAcitionHandler(this);

            ContainerNotAd.enabled = false;
            tweenInput = null;

            var orinMsgBar = root.GetUINode("MessageContainer") as UIPanel;
            var messageBarSize = orinMsgBar.size;
            // Sets the bar height to 45 dip, converted to pixels and then to UI units.
            messageBarSize.y = KPlatform.dip2px(45) / UIScreen.PixelDensity;
            orinMsgBar.size = messageBarSize;

            var msgList = root.GetUINode("MessageList") as UIGrid;
            // Shifts the list horizontally so it starts 50 dip, in UI units, from the left.
            var itemXDelta = KPlatform.dip2px(50) / UIScreen.PixelDensity- msgList.position.x;
            // The height left over after two items is split into three equal gaps. Example: a
            // 45-unit bar with 15-unit items gives (45-30)/3=5, so the list is offset by 5, grows
            // by 10 and its spacing grows by 5, giving gap, item, gap, item, gap.
            var itemYDelta = messageBarSize.y  -  msgList.itemSize.y * 2;
            itemYDelta/=3;

            var msgListPos = msgList.position;
            msgListPos.x += itemXDelta;
            msgListPos.y += itemYDelta;
            msgList.position = msgListPos;

            messageBarSize = msgList.size;
            messageBarSize.x -=  itemXDelta;
            messageBarSize.y += itemYDelta * 2;
            msgList.size = messageBarSize;

            // Static width shared with every bar item link, taken after the list has been narrowed
            // by itemXDelta.
            ChatBarItemDataLink.itemWidth = messageBarSize.x;
            KDebug.LogError("msgList Size:" + messageBarSize);
            var spacing = msgList.spacing;
            spacing.y += itemYDelta;
            msgList.spacing = spacing;

            entered = true;
        }
        chatContentLable.text = DefaultStr;
        chatContentLable.color = UnityEngine.Color.grey;

        chatContentPanel = root.GetUINode("ChatMessagePanel") as UIPanel;
        chatContentPanel.latestBias = 100;
        // Original size, shrunk by iosKeyBoardPositionChanged and restored on IME_CLOSE.
        chatPanelOrigiSize = chatContentPanel.size;

        messageListNode = root.GetUINode("MessageList");
        UIGrid messageListGrid = messageListNode as UIGrid;
        messageListGrid.count = 0;

        // InitSocket can leave socket null when chat is disabled; ConnectSocket and the other
        // socket helpers then do nothing.
        InitSocket();
        ConnectSocket();

        registerDataStore();

        chatItemList = new ChatContentItemList();
        barItemList = new ChatContentItemList();
        lastChatTime = FC.Time.Now;

        OnChannelUpdate();
    }

    /// <summary>
    /// The tab is saved before the null-root check, so it is kept even when OnEnter returned early.
    /// The static message queues are not cleared here, so messages reappear on the next entry; only
    /// clearChatContentCache empties them.
    /// </summary>
    protected override void OnLeave()
    {
        lastIsGlobal = bGlobalIsShow;
        if (root == null)
        {
            return;
        }
        KChatBarMgr.tweenToToggle(false, 0);
        KChatBarMgr.closeChatBar();
        base.ClearScreenGroup(17);
        unregisterDataStore();
        chatItemList.list.Clear();
        barItemList.list.Clear();
    }

    private void SetMenuAndBackground()
    {
    }

    /// <summary>
    /// Ignores the event argument and decides from the top state. The bar shows only over "chrome",
    /// "questmain" or "questexplore", with no loading screen and no FTE, and only on Android after
    /// OnEnter has set entered.
    /// </summary>
    protected void OnStateActive(String id)
    {
        String topName = FC.Facade.Instance.stateManager.GetTopStateName();

        bool shouldShow = (topName == "chrome" || topName == "questmain" || topName == "questexplore" ) &&! GameStateLoading.isLoadingShow && !GameStateFTE.IsInFte;

        if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android || !entered)
            return;
        KDebug.LogError("========= ActiveState:{0}   top:{1}  showCharBar:{2}", id, topName, shouldShow);

        if (shouldShow)
        {
            InitAndroidChatBar();
            KChatBarMgr.showChatBar(false);
            KChatBarMgr.tweenToToggle(false, 0);

        }
        else
        {

            // closeChatBar is called only once the bar has been set up by InitAndroidChatBar.
            if (initedChatBar)
                KChatBarMgr.closeChatBar();
        }

    }

    /// <summary>
    /// The loading flag is not used directly; OnStateActive reads GameStateLoading.isLoadingShow
    /// itself.
    /// </summary>
    void OnLoadingChange(bool show)
    {
        OnStateActive(String.Empty);
    }


    /// <summary>
    /// A click on the tab that is already selected does nothing; a switch redraws the list from
    /// that channel's queue.
    /// </summary>
    private void onClickGlobalBtn(GameObject obj)
    {
        if (!bGlobalIsShow)
        {
            globalBtn.sprite = globalBtn.disabledSprite;
            allianceBtn.sprite = allianceBtn.pressedSprite;

            bGlobalIsShow = true;
            UpdateUINewVersion();
        }

    }
    private void onClickAllianceBtn(GameObject obj)
    {
        if (bGlobalIsShow)
        {
            globalBtn.sprite = globalBtn.pressedSprite;
            allianceBtn.sprite = allianceBtn.disabledSprite;

            bGlobalIsShow = false;
            UpdateUINewVersion();
        }
    }
    /// <summary>
    /// "getOtherInfo" answers the request sent by OnViewPlayer and opens that player's info marked
    /// as another player. "chatUserUpdate" refreshes the socket login string and then falls through
    /// to return false.
    /// </summary>
    public override bool OnNetEvent(String id, JToken data)
    {
        switch (id)
        {
            case "getOtherInfo":

                PlayerInfo playerInfo = JSON.ParseObject<PlayerInfo>(data.ToString());
                if (playerInfo == null)
                {
                    FC.Debug.LogWarning("the Other player's data is null.. From GameStateChatDialog..");
                    return true;
                }
                playerInfo.isOtherPlayer = true;
                PushState("playerInfo", playerInfo);
                
                return true;
            case "chatUserUpdate":
                if (socket != null && data.Value<string>("msg") != null)
                {
                    socket.LoginString = data.Value<string>("msg");
                }
                break;

        }


        return false;
    }


    /// <summary>
    /// Handles at most one message per call, and only from the channel of the active tab.
    /// </summary>
    public override void OnUpdate()
    {
        if (socket == null)
            return;
        CBasePack cb = null;

        if (bGlobalIsShow)
        {
            cb = socket.PopMsg(ch_Global);
        }
        else
        {
            cb = socket.PopMsg(ch_Alliance);
        }
        if (cb == null)
            return;
        KDebug.Log("recv msg:{0} from:{1}", cb.recvContent.msg, cb.recvContent.userInfo.userName);

        Queue<RecvContent> q = null;

        if (bGlobalIsShow)
        {
            q = chatItemQueue.queue;
        }
        else
        {
            q = chatItemQueue_Alliance.queue;
        }
        // Keeps each queue at 30 or fewer. At 30, the oldest entry is dequeued (29) and the new
        // one is enqueued (30 again).
        if (q.Count < MaxChatItemNum)
        {
            q.Enqueue(cb.recvContent);
        }
        else if (q.Count == MaxChatItemNum)
        {
            q.Dequeue();
            q.Enqueue(cb.recvContent);
        }

        UpdateUINewVersion();
    }

    /// <summary>
    /// The global tab goes through UpdateUI. The alliance tab runs the same steps on
    /// chatItemQueue_Alliance.
    /// </summary>
    void UpdateUINewVersion()
    {
        if (bGlobalIsShow)
        {
            UpdateUI();
        }
        else
        {

            var chatContent = GameState.GetDataStore(DataStore_ChatContent) as DataStore;
            // Returns quietly when the store is gone, for example after OnLeave has deleted it.
            if (chatContent == null)
            {
                return;
            }
            int index = 0;
            chatItemList.list.Clear();
            foreach (var recv in chatItemQueue_Alliance.queue)
            {
                ChatContentItem item = new ChatContentItem();
                item.recvContent = recv;
                int avatarID = -1;
                // TryParse writes 0 to its out value on failure, so a non-numeric avatar gives
                // cardID 0, not -1.
                Int32.TryParse(recv.userInfo.avatar, out avatarID);
                item.cardID = avatarID;
                item.index = index;
                chatItemList.list.Add(item);
                index++;
            }


            chatContent.SetValue("list", chatItemList.list);

            chatContentGrid.count = 0;

            var chatContentListLink = UICustomListLink.Link<ChatContentItemDataLink>(chatContentListNode, DataStore_ChatContent, "list");
            chatContentListLink.actions.On<String>("ClickViewChatPlayer", OnViewPlayer);
            barItemList.list.Clear();
            // The bar shows the last two messages. With 5 messages it takes indices 3 and 4, with
            // one message index 0, and with none it stays empty.
            var totalLen = chatItemList.list.Count;
            if (totalLen == 1)
            {
                barItemList.list.Add(chatItemList.list[0]);
            }
            else if (totalLen > 1)
            {
                barItemList.list.Add(chatItemList.list[totalLen - 2]);
                barItemList.list.Add(chatItemList.list[totalLen - 1]);

            }
            DataStore messageBarData = GameState.GetDataStore(DataStore_MessageBar);
            messageBarData.SetValue("list", barItemList.list);

            UICustomListLink.Link<ChatBarItemDataLink>(messageListNode, DataStore_MessageBar, "list");

            // When the panel fits its content and there are fewer than 3 messages, or the platform
            // is not iPhone, the grid is pinned top-left with showLatest off. Otherwise it scrolls
            // to the newest entry only if it is already at the latest one.
            if (chatContentPanel.fit && (chatItemQueue_Alliance.queue.Count < MaxChatItemInOnePage || Application.platform != RuntimePlatform.IPhonePlayer))
            {
                chatContentGrid.alignment = UnityEngine.SpriteAlignment.TopLeft;
                chatContentGrid.unifiedPosition = Vector3.zero;
                chatContentPanel.Reset();
                chatContentPanel.showLatest = false;
            }
            else if (chatContentPanel.latest)
            { // 在大于 特定字开始滚动的条件下，如果已经是最后一个字然后又滚动，那么会比较鬼畜。
                ShowLatestLog();
            }
        }
    }

    /// <summary>
    /// Rebuilds both data stores from the global queue and links them to the content grid and the
    /// message bar.
    /// </summary>
    void UpdateUI()
    {
        var chatContent = GameState.GetDataStore(DataStore_ChatContent) as DataStore;
        if (chatContent == null)
        {
            return;
        }
        int index = 0;
        chatItemList.list.Clear();
        foreach (var recv in chatItemQueue.queue)
        {
            ChatContentItem item = new ChatContentItem();
            item.recvContent = recv;
            int avatarID = -1;
            Int32.TryParse(recv.userInfo.avatar, out avatarID);
            item.cardID = avatarID;
            item.index = index;
            chatItemList.list.Add(item);
            index++;
        }


        chatContent.SetValue("list", chatItemList.list);

        chatContentGrid.count = 0;

        var chatContentListLink = UICustomListLink.Link<ChatContentItemDataLink>(chatContentListNode, DataStore_ChatContent, "list");
        chatContentListLink.actions.On<String>("ClickViewChatPlayer", OnViewPlayer);
        barItemList.list.Clear();
        // Same selection of the last two messages as in UpdateUINewVersion.
        var totalLen = chatItemList.list.Count;
        if (totalLen == 1)
        {
            barItemList.list.Add(chatItemList.list[0]);
        }
        else if (totalLen > 1)
        {
            barItemList.list.Add(chatItemList.list[totalLen - 2]);
            barItemList.list.Add(chatItemList.list[totalLen - 1]);

        }
        DataStore messageBarData = GameState.GetDataStore(DataStore_MessageBar);
        messageBarData.SetValue("list", barItemList.list);

        UICustomListLink.Link<ChatBarItemDataLink>(messageListNode, DataStore_MessageBar, "list");

        // Off iPhone, any fitting panel takes the top-left branch, whatever the message count.
        if (chatContentPanel.fit && (chatItemQueue.queue.Count < MaxChatItemInOnePage || Application.platform != RuntimePlatform.IPhonePlayer))
        {
            chatContentGrid.alignment = UnityEngine.SpriteAlignment.TopLeft;
            chatContentGrid.unifiedPosition = Vector3.zero;
            chatContentPanel.Reset();
            chatContentPanel.showLatest = false;
        }
        else if (chatContentPanel.latest)
        { // 在大于 特定字开始滚动的条件下，如果已经是最后一个字然后又滚动，那么会比较鬼畜。
            ShowLatestLog();
        }
    }

    /// <summary>
    /// Sets showLatest only when both the grid and the panel have been looked up.
    /// </summary>
    void ShowLatestLog()
    {
        if (chatContentGrid != null && chatContentPanel != null)
            chatContentPanel.showLatest = true;

    }

    /// <summary>
    /// Both stores hold a ChatContentItemList: one for the full chat list and one for the two-line
    /// bar. They are created on enter and deleted on leave.
    /// </summary>
    private void registerDataStore()
    {
        CreateDataStoreClass<ChatContentItemList>(DataStore_ChatContent);
        CreateDataStoreClass<ChatContentItemList>(DataStore_MessageBar);
    }
    private void unregisterDataStore()
    {
        base.DeleteDataStore(DataStore_ChatContent);
        base.DeleteDataStore(DataStore_MessageBar);
    }

    /// <summary>
    /// Outside the editor the send runs one frame later. It reads the label while the keyboard is
    /// open and realChatStr, the draft saved on IME_CLOSE, otherwise. In the editor it reads the
    /// UIInput. Blank text is never sent.
    /// </summary>
    private void OnClickSendBtn(GameObject obj)
    {
        if (!UnityEngine.Application.isEditor)
        {
            Coroutines.NextFrame(() =>
                {
                    if (keyBoardIsShow)
                    {
                        string msg = chatContentLable.text;
                        KDebug.Log("OnClick Send:{0}", msg);
                        if (!String.IsNullOrEmpty(msg.Trim()))
                        {
                            doActualSend(msg);
                        }
                    }
                    else
                    {
                        KDebug.Log("OnClick Send:{0}", realChatStr);
                        if (!String.IsNullOrEmpty(realChatStr.Trim()))
                        {
                            doActualSend(realChatStr);
                        }
                    }
                });

        }
        else
        {

            if (!String.IsNullOrEmpty(chatContentInput.value.Trim()))
            {
                string msg = chatContentInput.value;
                doActualSend(msg);
            }
        }
    }

    /// <summary>
    /// A send within the interval is dropped and the input is not cleared, so the same text can be
    /// sent again. A successful send restarts the timer, resets the label to the grey hint and
    /// clears the text source used on this platform.
    /// </summary>
    private void doActualSend(String msg)
    {
        {
            int timeAfterLastChat = FC.Time.Since(lastChatTime);
            if (timeAfterLastChat > ChatIntervalTime)
            {
                SendGroupMessage(msg);
                lastChatTime = FC.Time.Now;
                chatContentLable.text = DefaultStr;

                chatContentLable.color = UnityEngine.Color.grey;
                if (!UnityEngine.Application.isEditor)
                {
                    realChatStr = string.Empty;
                }
                else
                {

                    chatContentInput.value = String.Empty;
                }

            }
        }

    }

    /// <summary>
    /// Returns when tweenContent is missing, or tweenInput is missing on a platform other than
    /// Android. It acts only while the content is out: the content slides back, PlayTweenOnFinished
    /// then hides the input, and the message bar reappears.
    /// </summary>
    private void OnClickCloseBtn(GameObject obj)
    {
        if ((tweenInput == null
            && UnityEngine.Application.platform != RuntimePlatform.Android) ||
           tweenContent == null)
        {
            return;
        }

        if (isChatContentShow)
        {
            tweenContent.finishedFunction = PlayTweenOnFinished;
            tweenContent.Play(false);
            if (tweenInput != null)
                tweenInput.finishedFunction = null;

            messageListNode.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// When the content is hidden, the input tween plays first and its finishedFunction slides the
    /// content in. On Android, with no tweenInput, this branch only hides the message bar;
    /// PlayTweenOnFinished_Android moves the content when the native bar reports its toggle.
    /// </summary>
    private void OnClickChatBtn(GameObject obj)
    {
        if ((tweenInput == null
            && UnityEngine.Application.platform != RuntimePlatform.Android) ||
            tweenContent == null)
        {
            return;
        }
        ShowLatestLog();

        if (isChatContentShow)
        {
            tweenContent.finishedFunction = PlayTweenOnFinished;
            tweenContent.Play(false);
            if (tweenInput != null)
                tweenInput.finishedFunction = null;

            messageListNode.gameObject.SetActive(true);
        }
        else
        {
            if (tweenInput != null)
            {
                tweenInput.finishedFunction = PlayTweenOnFinished;
                tweenInput.Play(true);
            }
            tweenContent.finishedFunction = null;

            messageListNode.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets isChatContentShow to the state the bar reports instead of flipping it, so a repeated
    /// report cannot invert the flag.
    /// </summary>
    private void PlayTweenOnFinished_Android(bool toggleOut)
    {
        ShowLatestLog();

        if (entered && tweenContent != null)
            if (toggleOut)
            {
                tweenContent.finishedFunction = null;
                tweenContent.Play(true);
            }
            else
            {
                tweenContent.finishedFunction = null;
                tweenContent.Play(false);
            }

        isChatContentShow = toggleOut;
       
    }

    /// <summary>
    /// Only the first tween of each sequence has this as its finishedFunction, so the flag flips
    /// once per sequence. After closing, the content is back and the input is hidden (tweenInput
    /// reversed, or the Android bar toggled back in). After opening, the input is out and the
    /// content slides in.
    /// </summary>
    private void PlayTweenOnFinished()
    {
        if ((tweenInput == null
            && UnityEngine.Application.platform != RuntimePlatform.Android) ||
            tweenContent == null)
        {
            return;
        }
        if (isChatContentShow)
        {
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                KChatBarMgr.tweenToToggle(false, -1);
            }
            else
            {
                tweenInput.Play(false);
            }
        }
        else
        {
            tweenContent.Play(true);
        }
        isChatContentShow = !isChatContentShow;
    }

    /// <summary>
    /// The player's own id opens an empty PlayerInfo. Any other id sends "getOtherInfo", and
    /// OnNetEvent pushes the reply.
    /// </summary>
    public void OnViewPlayer(String playerID)
    {
        if (PlayerInfoUtil.uid.ToString() == playerID)
        {
            PlayerInfo playerInfo = new PlayerInfo();
            GameState.PushState("playerInfo", playerInfo);
        }
        else
        {
            Request r = GameState.GetRequest("getOtherInfo");
            r.AddData("other", playerID);
            GameState.SendRequest(r);
        }

    }

    /// <summary>
    /// Socket status, channel groups and exceptions are handled here; every other action type goes
    /// to handleAndroidAction.
    /// </summary>
    public void handleAction(string type, object data, object sender)
    {
        KDebug.Log(" handle Action type:{0}  data:{1}",type,data);
        switch (type)
        {
            case BaseSocket.EventAction_SocketStatusChanged:
                // The status arrives as a boxed int and is cast to the enum.
                HandleStatus((KSocketStatus)((int)data));
                break;
            case ChatMgr.ACTION_AC_GROUPS:
                string[] acGroups = data as string[];
                if (acGroups != null && acGroups.Length > 0)
                {
                    ch_Global = acGroups[0];
                    // The list ends with the "NULL" entry that ChatSocket adds, so the alliance
                    // channel is taken only when the server lists two groups. With one, ch_Alliance
                    // stays empty, and OnChannelUpdate then hides both tab panels and forces the
                    // global channel.
                    if (acGroups.Length > 2)
                    {
                        ch_Alliance = acGroups[1];
                    }
                    else
                    {
                        ch_Alliance = string.Empty;
                    }
                    KDebug.LogError("======== {0}   {1}",ch_Global,ch_Alliance);
                    OnChannelUpdate();
                }
                break;
            case BaseSocket.EventAction_Exception:
                // The counter stops at 2.
                if (exCount < 2)
                {
                    exCount++;
                }
                break;
            default:
                handleAndroidAction(type, data, sender);
                break;

        }

    }

    /// <summary>
    /// Status changes are ignored while the state is not shown.
    /// </summary>
    protected void HandleStatus(KSocketStatus status)
    {
        switch (status)
        {
            case KSocketStatus.CONNECTED:
                if (isShow)
                    handleConnected();
                break;
            case KSocketStatus.DISCONNECTED:
                if (isShow)
                    handleDisconnected();
                break;
            default:
                break;

        }
    }
    /// <summary>
    /// Enables whichever input is in use (the native input when iosInput is set, otherwise
    /// chatContentInput) and restores the normal hint on the label and, off the editor, on the chat
    /// bar.
    /// </summary>
    private void handleConnected()
    {

        if (!UnityEngine.Application.isEditor && iosInput != null)
        {
            iosInput.NotifyConnectedStatus(true);
        }
        else
        {
            if (chatContentInput != null)
            {
                chatContentInput.enabled = true;
            }
        }

        if (chatContentLable != null)
        {
            chatContentLable.SetData(DefaultStr);
        }

        if (!UnityEngine.Application.isEditor)
        {
            KChatBarMgr.setInputEnable(true);
            KChatBarMgr.SetHint(DefaultStr);
        }
    }

    /// <summary>
    /// Disables the input, shows the disconnected tip and then schedules a reconnect through
    /// ReConnect.
    /// </summary>
    private void handleDisconnected( )
    {
        if (!UnityEngine.Application.isEditor&& iosInput !=null)
        {
            KInputMgr.closeInput();
            iosInput.NotifyConnectedStatus(false);
        }
        else
        {
            if (chatContentInput != null)
            {
                chatContentInput.enabled = false;
            }
        }

        if (chatContentLable != null)
        {
            chatContentLable.SetData(DisconnectedTipStr);
        }

        if (!UnityEngine.Application.isEditor)
        {
            KChatBarMgr.setInputEnable(false);
            KChatBarMgr.SetHint(DisconnectedTipStr);
        }

        ReConnect();

    }

    private void OnConnectStatusChanged()
    {


    }

    /// <summary>
    /// Creates the socket once and registers it with ChatMgr. It sets this object as the handler,
    /// so status and channel events come back through handleAction. Login string, host and port
    /// come from the "login" data store under "chat.msg" and "chat.serverInfo".
    /// </summary>
    private void InitSocket()
    {
        if (flag.Get("disable_chat"))
        {
            KDebug.LogError("Disable Chat by Debug Test");
            return;
        }
        if (socket == null)
        {

            socket = new ChatSocket();
            ChatMgr.Instance.chatSocket = socket;
            socket.TICK_TIME = 15;
            socket.handler = this;
            var data = GameState.GetDataStore("login") as DataStoreJson;
            socket.LoginString = data.GetValue<string>("chat.msg");
            socket.host = data.GetValue<string>("chat.serverInfo.host");
            socket.port = data.GetValue<int>("chat.serverInfo.port");
            socket.DEBUG = true;
        }
    }

    private void ConnectSocket()
    {
        if (socket == null)
            return;
        
        socket.Connect(-1f);
    }
    private void CloseSocket()
    {
        if (socket == null)
            return;
        socket.Close();
    }
    private void SendGroupMessage(string message)
    {
        if (socket == null)
            return;
        message = KUtil.filterInvalidUTF83Char(message);
        // Sends to the channel of the active tab.
        if (!bGlobalIsShow)
        {
            socket.SendGroupMsg(message, ch_Alliance, true);
        }
        else
        {
            socket.SendGroupMsg(message, ch_Global, true);
        }

    }

    /// <summary>
    /// Picks the reconnect delay from socket.LastKeptTime: above 100 gives 1, above 60 gives 5,
    /// above 20 gives 10, otherwise 30. Example: 75 gives 5, so a connection that lasted longer is
    /// retried sooner.
    /// </summary>
    private void ReConnect()
    {
        if (socket == null)
            return;
        float lastKepTime = socket.LastKeptTime;
        if (lastKepTime > 100)
        {
            timeGap = 1;
        }
        else if (lastKepTime > 60)
        {
            timeGap = 5;
        }
        else if (lastKepTime > 20)
        {
            timeGap = 10;
        }
        else
        {
            timeGap = 30;
        }
        socket.Connect(timeGap);
    }

    /// <summary>
    /// Overwritten by ReConnect before each use.
    /// </summary>
    float timeGap = 5.0f;

    /// <summary>
    /// Text is filtered before any branch. IME_CLOSE keeps the unsent draft in realChatStr and in
    /// iosInput.firstShowStr, shows the draft or the hint, and restores the container position and
    /// panel size that IME_SHOW changed.
    /// </summary>
    public void handleResut(KInputResult result)
    {
        string text = result.inputText;

        text = KUtil.filterInvalidUTF83Char(text);
        switch (result.action)
        {
            case KInputResultAction.IME_SEND: // send button
                if (!string.IsNullOrEmpty(text.Trim()))
                {
                    doActualSend(text);
                }
                break;
            case KInputResultAction.IME_CLOSE: // header back button
                realChatStr = text;
                if (iosInput != null)
                    iosInput.firstShowStr = realChatStr;
                keyBoardIsShow = false;
                if (text == string.Empty)
                {
                    chatContentLable.text = DefaultStr;
                }
                else
                {
                    chatContentLable.text = text;
                }
                ContainerNotAd.position = containerOrigiPos;
                chatContentPanel.size = chatPanelOrigiSize;
			
                chatContentPanel.Reset();
                break;
            case KInputResultAction.IME_SHOW: // keyboard height change
                KRect kr = result.extraData.keyboard;
                iosKeyBoardPositionChanged(kr);
			
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Converts the keyboard height from dip to pixels and then to UI units, and moves the
    /// container and shrinks the panel by that amount. Example: 600 px at density 3 moves the
    /// container by 200 and cuts 200 from the panel height.
    /// </summary>
    private void iosKeyBoardPositionChanged(KRect kr)
    {
        // 位移矫正
        float orginalHeight = kr.height;
        int pixHeight = PrivetorLab.Core.KPlatform.dip2px(orginalHeight);

        Vector2 vec2 = new Vector2(containerOrigiPos.x,
                                containerOrigiPos.y - pixHeight / UIScreen.PixelDensity
        );
        ContainerNotAd.position = vec2;

        // 高度矫正
        Vector2 size = new Vector2(chatPanelOrigiSize.x,
                                chatPanelOrigiSize.y - pixHeight / UIScreen.PixelDensity
        );
        chatContentPanel.size = size;

        ShowLatestLog();

        keyBoardIsShow = true;
    }

    public bool ShowChatContent()
    {
        return isChatContentShow;
    }

    static Dictionary<string, int> gp;
    static Dictionary<string, int> gq;
    static Dictionary<string, int> gr;

    /// <summary>
    /// Static, so the shared queues can be emptied without an instance; this is the only place they
    /// are cleared.
    /// </summary>
    public static void clearChatContentCache()
    {
        if (chatItemQueue != null)
        {
            chatItemQueue.queue.Clear();

        }
        if (chatItemQueue_Alliance != null)
        {
            chatItemQueue_Alliance.queue.Clear();

        }
    }


    /// <summary>
    /// Static, so messages survive leaving and re-entering the state.
    /// </summary>
    static ChatContentItemQueue chatItemQueue_Alliance = new ChatContentItemQueue();
    static ChatContentItemQueue chatItemQueue = new ChatContentItemQueue();
    #region android only code
    /// <summary>
    /// Runs once, guarded by initedChatBar. It configures the native bar with the character limit,
    /// the send label, the hint and a width in pixels taken from barSize.
    /// </summary>
    protected void InitAndroidChatBar()
    {
        if (initedChatBar)
            return;
        initedChatBar = true;
        KChatBarMgr.DefaultToggle = true;
        KChatBarMgr.setChatType("chatbar_toggle");
        KChatBarMgr.setAcitionHandler(this);
        KChatBarMgr.showChatBar(false);
        KChatBarMgr.SetMaxChars(MaxChatNum);
        KChatBarMgr.setHideKeyBoardWhileTouchOut(true);

        KChatBarMgr.setSize((int)(barSize * UIScreen.PixelDensity), 0);
        KChatBarMgr.setSendButtonText(StringUtil.GetString("common.send"));
        KChatBarMgr.SetHint(DefaultStr);
    }

    /// <summary>
    /// Both send actions send only non-blank text. The back-press sets
    /// EscapeResponseManager.frameEscape, and the toggle-end data is treated as true only when its
    /// text is "true" in any letter case.
    /// </summary>
    public void handleAndroidAction(string action, object data, object sender)
    {
        switch (action)
        {
            case "kchat_ac_ime_send":
            case "kchat_ac_send":
                string label = data as string;
                if (label != null && label.Length > 0 && label.Trim().Length > 0)
                {
                    doActualSend(label);
                }
                break;
            case "kcaht_ac_chatbar_backpress":
                EscapeResponseManager.frameEscape = true;
                break;
            case "kchat_ac_toggle_tween_end":
                bool b = data.ToString().ToLower() == "true";
                KDebug.Log("================ Android Chat  Toggled out:{0}",b);
                PlayTweenOnFinished_Android(b);
                break;
            default:
                break;
        }
    }
    #endregion


    /// <summary>
    /// Set only in OnEnter outside the editor. It gates OnStateActive and the content tween in
    /// PlayTweenOnFinished_Android.
    /// </summary>
    bool entered = false;

    #region  UI参数

    Vector2 containerOrigiPos = Vector2.zero;
    Vector2 chatPanelOrigiSize = Vector2.zero;
    Vector2 chatGridOrigiPos = Vector2.zero;

    #endregion

    int exCount = 0;
    /// <summary>
    /// Draft text kept between keyboard sessions; OnClickSendBtn sends it while the keyboard is
    /// hidden, and doActualSend clears it after a send.
    /// </summary>
    string realChatStr = string.Empty;


    bool initedChatBar = false;
    /// <summary>
    /// Container width in UI units, recorded in OnEnter outside the editor.
    /// </summary>
    int barSize = 0;
}
