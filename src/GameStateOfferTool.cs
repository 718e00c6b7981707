/*
 * Runs the triggered-offer popup state and the heartbeat polling that feeds it. OnUpdate calls the
 * heartbeat sender every frame, and it actually sends a "heartbeat" request at most every 30
 * seconds. The heartbeat reply sets the static haveOffer, userOfferId and open, then calls
 * CheckOfferInfo, which requests "getOfferInfo" while chrome is shown on top. That reply pushes
 * this state with the offer data. OnEnter stores the data in a JSON data store and renders one
 * entry of "offers" at a time, chosen by dataIndex. While shown, each update drops expired offers,
 * closes the popup when none remain, and refreshes the countdown.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC.State;
using FC.DS;
using FC.UI;
using FC.Net;
using System.Collections.Generic;
using FC;

public class GameStateOfferTool : GameState
{
    public const string StateName = "OfferTool";
    /// <summary>
    /// Name of the store created in OnEnter and deleted in OnLeave. Every read of "offers" goes
    /// through it.
    /// </summary>
    private const string DataStore_OfferTool = "DataStore_OfferTool";
    /// <summary>
    /// Folder prefix for the offer's bgName image.
    /// </summary>
    private const string Ota_Path = "ArtOTA/OfferTool/";

    /// <summary>
    /// offerId to preselect on the next enter. Module.Goto sets it from "offertool_N", OnLeave
    /// resets it, and 0 means start at the first offer.
    /// </summary>
    public static int select = 0;
    
    /// <summary>
    /// ui
    /// </summary>
    private UILabel titleLabel;
    private UILabel descLabel;
    private UILabel itemListStrLabel;
    private UILabel curDataIndexLabel;
    private UILabel remainNumLabel;
    private UILabel hourLabel;
    private UILabel minuteLabel;
    private UILabel secondLabel;
    private UITexture mainTexture;
    private UIListBase rewardsList;
    /// <summary>
    /// data
    /// </summary>
    private JToken offerData = null;
    /// <summary>
    /// Index into "offers" for the offer on screen. ChangeIndex keeps it between 0 and count - 1.
    /// </summary>
    private int dataIndex = 0;

    /// <summary>
    /// 是否存在 可用的trigger offer
    /// </summary>
    public static bool haveOffer = false;
    /// <summary>
    /// The "ids" string from the last heartbeat, sent back as offerId in getOfferInfo.
    /// </summary>
    public static string userOfferId = string.Empty;
    /// <summary>
    /// Heartbeat flag. Automatic getOfferInfo requests are only sent while it is true.
    /// </summary>
    public static bool open = false;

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

    public override void Initialize()
    {

    }

    /// <summary>
    /// realtimeSinceStartup at the last heartbeat send, or -1 before the first one. It is static,
    /// so every instance shares one timer.
    /// </summary>
    private static float m_updateOfferToolTime = -1;
    protected override void OnEnter(object data)
    {
        CreateDataStoreJson(DataStore_OfferTool);
        if (data != null)
        {
            // An empty path replaces the whole store root with the getOfferInfo reply.
            GetDataStore(DataStore_OfferTool).SetValue(string.Empty, data);
        }
        UIScreen ui = CreateScreen(StateName);
        titleLabel = ui.GetUINode("title") as UILabel;
        descLabel = ui.GetUINode("des") as UILabel;
        itemListStrLabel = ui.GetUINode("itemListStr") as UILabel;
        curDataIndexLabel = ui.GetUINode("curOfferIndex") as UILabel;
        remainNumLabel = ui.GetUINode("remainNum") as UILabel;
        mainTexture = ui.GetUINode("mainTexture") as UITexture;
        rewardsList = ui.GetUINode("rewards") as UIListBase;
        hourLabel = ui.GetUINode("HourValue") as UILabel;
        minuteLabel = ui.GetUINode("MinuteValue") as UILabel;
        secondLabel = ui.GetUINode("SecondValue") as UILabel;
        UINode closeNode = ui.GetUINode("CloseBtn");
        UIEventListener listen = UIEventListener.Get(closeNode.gameObject);
        listen.onClick = OnClickCloseBtn;

        UINode goNow = ui.GetUINode("goNow");
        listen = UIEventListener.Get(goNow.gameObject);
        listen.onClick = OnClickGoNow;

        UINode prevBtn = ui.GetUINode("prev");
        listen = UIEventListener.Get(prevBtn.gameObject);
        listen.onClick = ChangeDataIndex;
        UINode nextBtn = ui.GetUINode("next");
        listen = UIEventListener.Get(nextBtn.gameObject);
        listen.onClick = ChangeDataIndex;

        //设置当前奖励选项索引
        dataIndex = 0;
        // For example, select 42 with offers [{offerId 17}, {offerId 42}] gives dataIndex 1. With
        // no match, dataIndex stays 0.
        if (select != 0)
        {
            JArray offerList = GameState.GetDataStore(DataStore_OfferTool).GetValue<JArray>("offers");
            if (offerList != null)
            {
                for (int i = 0; i < offerList.Count; i++)
                {
                    if (offerList[i].Value<int>("offerId") == select)
                    {
                        dataIndex = i;
                        break;
                    }
                }
            }
        }
        // This runs before the screens are pushed. Through SetCurData it also sends the
        // "offerOpen" BI log.
        SetCurData();
    

        // The mask screen is pushed before the offer screen so that it lies beneath it.
        UIScreen maskUI = CreateScreen("ScreenMask");
        PushScreen(maskUI);

        PushScreen(ui);
    }

    protected override void OnLeave()
    {
        // Resetting select makes the next automatic popup start at the first offer.
        select = 0;
        DeleteDataStore(DataStore_OfferTool);
    }
    /// <summary>
    /// 网络数据处理
    /// </summary>
    /// <param name="id"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "getOfferInfo":
                GameStateChrome stateChrome = GetState("chrome") as GameStateChrome;
                //直接主界面弹出奖励界面
                if (!isShow && stateChrome != null && stateChrome.IsTopShow())
                {
                    // The reply only opens the popup if it is not already shown and chrome is on
                    // top. Either way the event counts as handled.
                    PushState(GameStateOfferTool.StateName, data);
                }
                return true;
            case "heartbeat":
                // A heartbeat reply without an "offer" token leaves all three static fields
                // unchanged.
                if (data.SelectToken("offer") != null)
                {
                    userOfferId = data.SelectToken("offer").Value<string>("ids");
                    open = data.SelectToken("offer").Value<bool>("open");
                    // haveOffer is true exactly when "ids" is non-empty.
                    haveOffer = string.IsNullOrEmpty(userOfferId) ? false : true;
                    // Passing true means the request is only sent if the server marked the offer
                    // open.
                    CheckOfferInfo(true);
                }
                return true;
        }
        return false;
    }
    /// <summary>
    /// 发给后台是否拉取trigger offer的信息了 若为自动显示 判断open true才发
    /// </summary>
    public static void CheckOfferInfo(bool autoCheck)
    {
        //FTE中 禁止弹出Offer
        if(GameStateFTE.IsInFte)
            return;
        // All automatic and manual checks stop here when the last heartbeat reported no offer ids.
        if (!haveOffer)
            return;
        Request request = GetRequest("getOfferInfo");
        GameStateChrome stateChrome = Facade.Instance.stateManager.GetState("chrome") as GameStateChrome;
        // A request is built only when chrome exists and is shown on top. Otherwise the check does
        // nothing.
        if (request != null && stateChrome != null && haveOffer && stateChrome.IsTopShow())
        {
            request.AddData("offerId", userOfferId);
            // "auto" is 1 for heartbeat-driven checks, which also need open. It is 0 for
            // user-driven ones from Module.Goto, which ignore open.
            if (autoCheck)
            {
                if (open)
                {
                    request.AddData("auto", 1);
                    FC.State.GameState.SendRequest(request, null);
                }
            }
            else
            {
                request.AddData("auto", 0);
                FC.State.GameState.SendRequest(request, null);
            }
        }
    }

    public override void OnUpdate()
    {
        if (isShow == true)
        {
            // This can pop the state when no offers remain, so offerData is checked afterwards.
            UpdateDataStore();
            if (this.offerData == null)
            {
                return;
            }
            //界面有时间 drag时间结束自动刷新
            HandleClick();
        }
        //定时相应Server 心跳请求
        ReqUpdateOfferToolSeed();
    }


    private void ReqUpdateOfferToolSeed()
    {
        //FTE中 禁止弹出Offer
        if (GameStateFTE.IsInFte)
            return;
        Request request = GetRequest("heartbeat");
        // Before the first send, -1 makes the 30-second test pass once realtimeSinceStartup
        // reaches 29, so the chrome test only lets the first heartbeat go out earlier. After that,
        // e.g. last send at 100 s, the next is at 130 s.
        if ((m_updateOfferToolTime == -1 && GetTopStateName().Equals("chrome")) || UnityEngine.Time.realtimeSinceStartup - m_updateOfferToolTime >= 30)
        {
            m_updateOfferToolTime = UnityEngine.Time.realtimeSinceStartup;
            if (request != null)
            {
                FC.State.GameState.SendRequest(request);
            }

        }

    }

    /// <summary>
    /// 更新状态数did
    /// </summary>
    private void UpdateDataStore()
    {
        if (GameState.GetDataStore(DataStore_OfferTool) == null)
        {
            return;
        }

        JArray offerList = GetDataStore(DataStore_OfferTool).GetValue<JArray>("offers");
        // An empty list means every offer is gone. The static flags are cleared and the popup
        // closes.
        if (offerList == null || offerList.Count <= 0)
        {
            haveOffer = false;
            userOfferId = string.Empty;
            open = false;
            PopState();
            return;
        }

        //检索超时的offer删除
        for (int i = 0; i < offerList.Count; )
        {
            JToken token = offerList[i];
            if (token.SelectToken("endTime") != null)
            {
                if (token.Value<int>("endTime") < FC.Time.Now)
                {
                    // An offer is dropped once its endTime is earlier than FC.Time.Now. After each
                    // removal, ChangeIndex(0) re-clamps dataIndex to the shorter list and redraws,
                    // which also sends the BI log again.
                    offerList.RemoveAt(i);
                    //列表被删掉后 index 需进行变更
                    ChangeIndex(0);
                }
                else
                {
                    i++;
                }
            }
            else
            {
                i++;
            }
        }
    }
    private void OnClickCloseBtn(GameObject obj)
    {
        PopState();
    }
    /// <summary>
    /// 切换 data index 按钮点击
    /// </summary>
    /// <param name="obj"></param>
    private void ChangeDataIndex(GameObject obj)
    {
        UINode node = obj.GetComponent<UINode>();
        if (node == null)
            return;
        string id = node.id;
        // Any button id other than "next" moves back one.
        int change = id.Equals("next") ? 1 : -1;
        ChangeIndex(change);
    }

    private void ChangeIndex(int change)
    {
        JArray jsons = GameState.GetDataStore(DataStore_OfferTool).GetValue<JArray>("offers");
        if (jsons == null || jsons.Count <= 0)
            return;

        int count = jsons.Count;
        dataIndex += change;
        // For example, with 3 offers at index 2, "next" gives 3, which is clamped back to 2. There
        // is no wrap-around, yet SetCurData still runs.
        dataIndex = Mathf.Clamp(dataIndex, 0, count - 1);

        SetCurData();
    }
    /// <summary>
    /// 所有UI上的内容 设置为当前index下的数据
    /// </summary>
    private void SetCurData()
    {
        JArray jsons = GameState.GetDataStore(DataStore_OfferTool).GetValue<JArray>("offers");
        if (jsons == null || jsons.Count <= 0)
            return;
        // This relies on dataIndex already being within the list, which ChangeIndex and OnEnter
        // keep.
        offerData = jsons[dataIndex];
        if (offerData != null)
        {
            SetUIContent();
            HandleClick();
            //BI
            SentBI();
        }
    }
    /// <summary>
    /// 立即前往 html 所有商店 有选择商品的传入其中需处理、升级/进化"evo"
    /// </summary>
    /// <param name="obj"></param>
    private void OnClickGoNow(GameObject obj)
    {
        // onClick names a Module target. For "payment", the first package id is passed as
        // "payment_<id>", which Goto parses back; e.g. package [305] becomes "payment_305" and
        // then PaymentState.Select 305.
        if (offerData.SelectToken("onClick") != null)
        {
            string onClick = offerData.Value<string>("onClick");
            if (onClick.Equals("payment"))
            {
                string needPurchaseId = string.Empty;
                if (offerData.SelectToken("package") != null)
                {
                    JArray packList = offerData.Value<JArray>("package");
                    if (packList != null && packList.Count > 0)
                        needPurchaseId = packList[0].ToString();
                }
                Module.Goto(onClick, "payment_" + needPurchaseId);
            }
            else
            {
                Module.Goto(onClick, null);
            }
        }
    }
    /// <summary>
    /// 设置UI 内容
    /// </summary>
    private void SetUIContent()
    {
        if (titleLabel != null && offerData.SelectToken("title") != null)
        {
            titleLabel.SetData(offerData.Value<string>("title"));
        }

        if (descLabel != null && offerData.SelectToken("desc") != null)
        {
            descLabel.SetData(offerData.Value<string>("desc"));
        }

        if (mainTexture != null && offerData.SelectToken("bgName") != null)
        {
            GameStateMiniGame.LoadImage(Ota_Path + offerData.Value<string>("bgName"), mainTexture);
        }
        if (rewardsList != null && offerData.SelectToken("reward") != null)
        {
            // The reward list binds to "offers[i].reward" in the same store, so its path follows
            // dataIndex.
            CommonItemListDataLink link = CommonItemListDataLink.Link(rewardsList, DataStore_OfferTool, "offers[" + dataIndex + "].reward", true);
            link.ItemClickFunction = ShowCardDetail;
            JArray rewardsdata = offerData.Value<JArray>("reward");
            string strData = string.Empty;
            if (rewardsdata != null)
            {
                foreach (JToken it in rewardsdata)
                {
                    int rewardtype = it.Value<int>("type");
                    // Type 1 and any unknown type use the item name key. For example, {type 3,
                    // subType 2, count 500} adds the string for "resource.name.2", then " X 500"
                    // and a newline.
                    switch (rewardtype)
                    {
                        //type 1=道具，2=卡片弹出卡片信息
                        case 1:
                        default:
                            strData += StringUtil.GetString("item.name." + it.Value<int>("subType")) + " X " + it.Value<int>("count")+"\n";
                            break;
                        //type 1=道具，2=卡片弹出卡片信息
                        case 2:
                            strData += StringUtil.GetString("card.name." + it.Value<int>("subType")) + " X " + it.Value<int>("count") + "\n";
                            break;
                        //type3 = 资源
                        case 3:
                            strData += StringUtil.GetString("resource.name." + it.Value<int>("subType")) + " X " + it.Value<int>("count") + "\n";
                            break;
                        //type 5 = 公会道具
                        case 5:
                            strData += StringUtil.GetString("guildItem.name." + it.Value<int>("subType")) + " X " + it.Value<int>("count") + "\n";
                            break;
                        //type 4 = 公会资源
                        case 4:
                            strData += StringUtil.GetString("guildResource.name." + it.Value<int>("subType")) + " X " + it.Value<int>("count") + "\n";
                            break;
                    }
                }
            }

            if (itemListStrLabel != null)
            {
                itemListStrLabel.SetData(strData);
            }
        }
        

        JArray offerList = GameState.GetDataStore(DataStore_OfferTool).GetValue<JArray>("offers");

        if (curDataIndexLabel != null && offerList != null && offerList.Count > 0)
        {
            // The index shown is one-based, so dataIndex 0 of 3 offers shows "1 / 3".
            curDataIndexLabel.SetData((dataIndex + 1) + " / " + offerList.Count);
        }

        if (remainNumLabel != null && offerData.SelectToken("remainNum") != null)
        {
            remainNumLabel.SetData(StringUtil.GetString("offerTool.remainTimes", offerData.Value<int>("remainNum")));
            // The remaining-count label is hidden when remainNum is 0 and shown otherwise.
            if (offerData.Value<int>("remainNum") == 0)
            {
                remainNumLabel.gameObject.SetActive(false);  
            }
            else
            {
                remainNumLabel.gameObject.SetActive(true);
            }
        }


    }
    /// <summary>
    /// 处理 界面倒计时问题
    /// </summary>
    private void HandleClick()
    {
        if (offerData.SelectToken("endTime") != null)
        {
            // The countdown only updates while endTime has not passed. After that the labels keep
            // their last value until UpdateDataStore removes the offer.
            if (offerData.Value<int>("endTime") >= FC.Time.Now)
            {
                SetDownCounting(offerData.Value<int>("endTime") - FC.Time.Now);
            }
        }
    }
    /// <summary>
    /// 设置时间
    /// </summary>
    private void SetDownCounting(int timeLeft)
    {
        string times = GlobalInfoUtil.ts2HSMWithUnit(timeLeft, ",");
        // The helper's output is split on commas into hour, minute and second parts. With fewer
        // than three parts the labels are left unchanged.
        string[] strings = times.Split(","[0]);
        
        if (strings.Length >= 3)
        {
            hourLabel.SetData(strings[0]);
            minuteLabel.SetData(strings[1]);
            secondLabel.SetData(strings[2]);
        }
    }
    /// <summary>
    /// 打开 卡片详情界面
    /// </summary>
    private void ShowCardDetail(int index, DeckItemVO vo)
    {
        // A reward item click opens CardProfile with the clicked deck item. A null item does
        // nothing.
        if (vo != null)
        {
            CardProfileData dataParam = new CardProfileData();
            dataParam.item = vo;
            Facade.Instance.stateManager.PushState("CardProfile", dataParam);
        }
    }

    private void SentBI()
    {
        Dictionary<string, string> BIdata = new Dictionary<string, string>();
        if (offerData.SelectToken("offerId") != null)
        {
            // offerId is added to the log only when the offer has one.
            BIdata.Add("offerId", offerData.Value<string>("offerId"));
        }
        SendCommonBILog("offerOpen", BIdata);
    }
}
