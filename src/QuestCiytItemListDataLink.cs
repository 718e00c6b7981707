/*
 * Binds one city marker on the quest map to a JSON item from a data store. Link attaches the
 * component to a node or reuses the one already there, looks up the child widgets by name, wires
 * the click and drag handlers, and lays the widgets out from a fixed table chosen by the map
 * index. OnDataChanged then reads the item and branches on whether mapType is "cityEvent". It
 * fills the name, timer, city sprite and status icon, then sizes the label backgrounds to the
 * printed text. A static dictionary records when each city event ends, keyed by node id, and
 * IsCityEnd checks it for the city last opened by a click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using FC;
using FC.UI;

public class QuestCiytItemListDataLink : UIDataLink
{
    class AreaInfo
    {
        private Vector2 responsePos;
        private Vector2 responseSize;
        private Vector2 statusPos;
        private Vector2 labelPos;
    }

    #region member
    private UILabel mCityName;
    private UISpriteAtlas mStatusImg;
    private UIReference mGuildCrestImg;
    private UISprite mDefaultGuildCrest;
    private UITexture mCityEventStatus;
    private UINode mNode;
    private UINode mResponseNode;
    private UISpriteAtlas mCityImg;
    private UINode mLabelBg;

    private AreaInfo[] mAreaInfo = new AreaInfo[5];

    /// <summary>
    /// Read from "locked" only for items that are not city events, so an event item keeps whatever
    /// value an earlier item set. It decides whether a click opens the city, whether the city
    /// sprite shows, and whether the status reads "locked".
    /// </summary>
    private bool mCityLocked = false;

    private QuestMainDataLink mParent;

    /// <summary>
    /// Holds the mapIndex argument of Link, not its index argument, and selects the layout case in
    /// ResetItemPos and the timer background resizing in ReSizeLabelBk.
    /// </summary>
    private int mIndex;

    /// <summary>
    /// Either "cityEvent", "guild" or another value from the item's "mapType". The click handler
    /// and the icon setters branch on it, and HideUnVisibleObject reads the value left by the
    /// previous update.
    /// </summary>
    private string mMapType;

    private UITimer mCityTimer;

    private UINode mCityTimerBk;

    /// <summary>
    /// The item's "countdown", in the same units as FC.Time.Now, since it is added to that value
    /// for the stored end time; a positive value shows the timer.
    /// </summary>
    private int mCountdown;

    /// <summary>
    /// Taken from extraMapInfo; it hides the timer only when mCountdown is not positive.
    /// </summary>
    private int mHideCountdown;

    private int mHideDurtion;

    /// <summary>
    /// Called with the node id and the map type when an open city is clicked; if it is null, the
    /// click shows the locked message instead.
    /// </summary>
    public QuestMainDataLink.SendAreaMsg_ SendAreaMsg;

	//mCountDownTimeOut is used for saving the time when the city event will be ending.
    private static Dictionary<string, int> mCountDownTimeOut = new Dictionary<string, int> ();
    public static string mIconResourceOTAPath = string.Empty;
    /// <summary>
    /// Set only by a successful click, and used as the key that IsCityEnd looks up.
    /// </summary>
    public static string mCurrentCityID = string.Empty;
    #endregion

    public QuestMainDataLink parent
    {
        set
        {
            mParent = value;
        }
    }

    /// <summary>
    /// Requires a "response_area" child and a non-null p, because the listener and p.OnDrag are
    /// used without checks. Only city_img is null-checked; the other lookups are cast with as, so a
    /// missing or differently typed child leaves its field null. The layout is applied at the end
    /// because ResetItemPos writes to the widgets found here.
    /// </summary>
    public static QuestCiytItemListDataLink Link(UINode go, string dsID, string path, int index, QuestMainDataLink p, int mapIndex)
    {
        QuestCiytItemListDataLink link = go.GetComponent<QuestCiytItemListDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<QuestCiytItemListDataLink>();
        }

        link.mNode = go;
        link.mIndex = mapIndex;
        link.parent = p;
        UINode node = go.GetUINode("city_img");
        if ( node != null )
        {
            link.mCityImg = node as UISpriteAtlas;
        }

        link.mResponseNode = go.GetUINode("response_area");
        UIEventListener listener = UIEventListener.Get(link.mResponseNode.gameObject);
        listener.onClick = link.OnCityClick;
        // Drags that start on the response area go to the parent's handler, not to this marker.
        listener.onDrag1 = link.mParent.OnDrag;

        link.mStatusImg = go.GetUINode("city_item_status") as UISpriteAtlas;
        link.mGuildCrestImg = go.GetUINode("city_guild_crest") as UIReference;
        link.mDefaultGuildCrest = go.GetUINode("city_default_guild_crest") as UISprite;
        
        link.mCityEventStatus = go.GetUINode("cityeventstatus") as UITexture;
        link.mCityTimer = go.GetUINode ("cityevent_timer") as UITimer;
        link.mCityName = go.GetUINode("city_item_label") as UILabel;
        link.mLabelBg = go.GetUINode("city_item_label_bg");
        link.mCityTimerBk = go.GetUINode("cityevent_timerbk");
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.ResetItemPos();
        return link;
    }

    /// <summary>
    /// Coroutine that waits for the crest preview prefab to load into mGuildCrestImg. Only when the
    /// reference object exists does it show the crest, apply the colors and emblem, and hide the
    /// default crest; otherwise the default crest stays as the caller left it.
    /// </summary>
    IEnumerator LoadAssets(CrestSetting crestSetting)
    {
        yield return Coroutines.Run(UIHelper.SetOTAPrefabAsync(mGuildCrestImg, GuildCrestUtil.OTA_CrestPreviewPath));
        if(mGuildCrestImg.refObject != null)
        {
            mGuildCrestImg.gameObject.SetActive(true);
            GuildCrestUtil.UpdateCrestPreview(mGuildCrestImg.refObject, crestSetting );
            mDefaultGuildCrest.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Places the widgets in map coordinates from a fixed table. Cases 0 to 11 are regular cities;
    /// for example, index 3 puts the node at (1373.32, 433.1) with a 160 by 300 click area. Case 98
    /// lays out the event timer and hooks its end callback, but leaves the node position to
    /// OnDataChanged, which takes it from the item's x and y. Case 99 is a single marker at (1297,
    /// 826). Any other index deactivates the whole game object.
    /// </summary>
    void ResetItemPos()
    {
        switch(this.mIndex)
        {
        case 0:
            mResponseNode.position = new Vector2(40f, 6f);
            mResponseNode.size = new Vector2(300f, 330f);
            mStatusImg.position = new Vector2(212f, 126f);
            mCityImg.size = new Vector2(398f, 348f);
            mNode.position = new Vector2(662.16f, 493.6f);
            mCityName.position = new Vector2(217, 221);
            mCityName.size = new Vector2(150, 18);

            mLabelBg.position = new Vector2(215, 222);
            mLabelBg.size = new Vector2(250, 65);
            break;
        case 1:
            mResponseNode.position = new Vector2(29f, 2.5f);
            mResponseNode.size = new Vector2(220f, 250f);
            mStatusImg.position = new Vector2(141f, 102f);
            mCityImg.size = new Vector2(299f, 341f);
            mNode.position = new Vector2(989.2f, 464.2f);
            mCityName.position = new Vector2(156f, 193f);
            mCityName.size = new Vector2(150, 18);

            mLabelBg.position = new Vector2(147, 193);
            mLabelBg.size = new Vector2(250, 65);
            break;
        case 2:
            mResponseNode.position = new Vector2(67f, 26f);
            mResponseNode.size = new Vector2(150f, 350f);
            mStatusImg.position = new Vector2(167f, 92f);
            mCityImg.size = new Vector2(283f, 410f);
            mNode.position = new Vector2(1200.43f, 418.05f);
            mCityName.position = new Vector2(168, 181);
            mCityName.size = new Vector2(170, 18);

            mLabelBg.position = new Vector2(167, 183);
            mLabelBg.size = new Vector2(280, 65);
            break;
        case 3:
            mResponseNode.position = new Vector2(78f, 27f);
            mResponseNode.size = new Vector2(160f, 300f);
            mStatusImg.position = new Vector2(185f, 148f);
            mCityImg.size = new Vector2(288f, 368f);
            mNode.position = new Vector2(1373.32f, 433.1f);
            mCityName.position = new Vector2(168, 236);
            mCityName.size = new Vector2(190, 18);

            mLabelBg.position = new Vector2(171, 236);
            mLabelBg.size = new Vector2(370, 65);
            break;
        case 4:
            mResponseNode.position = new Vector2(81f, 17f);
            mResponseNode.size = new Vector2(240f, 360f);
            mStatusImg.position = new Vector2(240f, 223f);
            mCityImg.size = new Vector2(359f, 407f);
            mNode.position = new Vector2(1541.3f, 425.35f);
            mCityName.position = new Vector2(212f, 310);
            mCityName.size = new Vector2(170, 18);

            mLabelBg.position = new Vector2(207, 313);
            mLabelBg.size = new Vector2(280, 65);
            break;
        case 5:
            mResponseNode.position = new Vector2(16f, 26f);
            mResponseNode.size = new Vector2(400f, 270f);
            mStatusImg.position = new Vector2(249f, 137f);
            mCityImg.size = new Vector2(445f, 348f);
            mNode.position = new Vector2(1458.6f, 797.5f);
            mCityName.position = new Vector2(226f, 223f);
            mCityName.size = new Vector2(170, 18);

            mLabelBg.position = new Vector2(218f, 228);
            mLabelBg.size = new Vector2(280, 65);
            break;
        case 6:
            mResponseNode.position = new Vector2(12f, 46f);
            mResponseNode.size = new Vector2(500f, 200f);
            mStatusImg.position = new Vector2(249f, 107f);
            mCityImg.size = new Vector2(567f, 280f);
            mNode.position = new Vector2(1335.6f, 1046.9f);
            mCityName.position = new Vector2(226f, 187);
            mCityName.size = new Vector2(163, 18);

            mLabelBg.position = new Vector2(218f, 190);
            mLabelBg.size = new Vector2(336f, 65);
            break;
        case 7:
            mResponseNode.position = new Vector2(33f, 73f);
            mResponseNode.size = new Vector2(370f, 140f);
            mStatusImg.position = new Vector2(339f, 109f);
            mCityImg.size = new Vector2(470f, 274f);
            mNode.position = new Vector2(1458.6f, 1194.5f);
            mCityName.position = new Vector2(282f, 187);
            mCityName.size = new Vector2(163, 18);

            mLabelBg.position = new Vector2(286, 190);
            mLabelBg.size = new Vector2(336, 65);
            break;
        case 8:
            mResponseNode.position = new Vector2(2f, 57f);
            mResponseNode.size = new Vector2(580f, 200f);
            mStatusImg.position = new Vector2(340f, 109f);
            mCityImg.size = new Vector2(609f, 306f);
            mNode.position = new Vector2(1228f, 1361.7f);
            mCityName.position = new Vector2(352f, 187);
            mCityName.size = new Vector2(163, 18);

            mLabelBg.position = new Vector2(341, 190);
            mLabelBg.size = new Vector2(336, 65);
            break;
        case 9:
            mResponseNode.position = new Vector2(30f, 4f);
            mResponseNode.size = new Vector2(270f, 300f);
            mStatusImg.position = new Vector2(163f, 158f);
            mCityImg.size = new Vector2(295f, 324f);
            mNode.position = new Vector2(1836f, 1186.44f);
            mCityName.position = new Vector2(159f, 256);
            mCityName.size = new Vector2(163, 18);

            mLabelBg.position = new Vector2(157f, 260);
            mLabelBg.size = new Vector2(336, 65);
            break;
        case 10:
            mResponseNode.position = new Vector2(169f, 23f);
            mResponseNode.size = new Vector2(300f, 330f);
            mStatusImg.position = new Vector2(321f, 115f);
            mCityImg.size = new Vector2(515f, 358f);
            mNode.position = new Vector2(1621.8f, 1471.26f);
            mCityName.position = new Vector2(262f, 218);
            mCityName.size = new Vector2(163, 18);

            mLabelBg.position = new Vector2(266, 221);
            mLabelBg.size = new Vector2(336, 65);
            break;
        case 11:
            mResponseNode.position = new Vector2(104f, 22f);
            mResponseNode.size = new Vector2(500f, 700f);
            mStatusImg.position = new Vector2(302f, 361f);
            mCityImg.size = new Vector2(724f, 727f);
            mNode.position = new Vector2(2015.4f, 1199.8f);
            mCityName.position = new Vector2(340f, 484);
            mCityName.size = new Vector2(163, 18);

            mLabelBg.position = new Vector2(336, 489);
            mLabelBg.size = new Vector2(336, 65);
            break;
        case 98:
            mResponseNode.position = new Vector2(0f, 0f);
            mResponseNode.size = new Vector2(200f, 200f);
            mCityName.position = new Vector2(110f, 149f);
            mCityTimer.position = new Vector2(98f, 213);
            mCityTimer.size = new Vector2(190.0f, 18.0f);
            // Only index 98 gets the end callback, so only that marker triggers a map refresh when
            // its timer runs out.
            mCityTimer.timeEndEvent = OnTimerEnd;

            mLabelBg.position = new Vector2(108f, 153);
            mLabelBg.size = new Vector2(218f, 65);
            mCityTimerBk.position = new Vector2 (98f, 213);
            break;
        case 99:
            mResponseNode.position = new Vector2(0f, 0f);
            mResponseNode.size = new Vector2(200f, 200f);
            mNode.position = new Vector2(1297f, 826f);
            mCityName.position = new Vector2(108f, 158);
            mCityName.size = new Vector2(190, 18);

            mLabelBg.position = new Vector2(108, 159);
            mLabelBg.size = new Vector2(218, 65);
            break;
        default:
            gameObject.SetActive(false);
            break;
        }
    }

    /// <summary>
    /// Each background's width is the printed width times the scale plus 40 of padding, and its
    /// height is fixed at 65. For example, a name printed 100 wide at scale 1.2 gives 120 + 40 =
    /// 160. The timer background is resized only for indices 90 to 98.
    /// </summary>
    private void ReSizeLabelBk()
    {
        if (this.mIndex <= 98 && this.mIndex >= 90) {
            mCityTimer.UpdateSize ();
            float width = mCityTimer.printedSize.x * mCityTimer.scaleSize.x;
            this.mCityTimerBk.size = new Vector2 (width + 40.0f, 65);
        }
        mCityName.UpdateSize();
        float w = mCityName.printedSize.x * mCityName.scaleSize.x;
        mLabelBg.size = new Vector2(w + 40, 65);
    }

    /// <summary>
    /// Any exception is logged and not rethrown, so a malformed item can leave the widgets partly
    /// updated from the previous data.
    /// </summary>
    public override void OnDataChanged(object data)
    {
        try
        {
            // Runs before the new item is read, so it acts on the map type from the previous
            // update; on the first call mMapType is null and the city image is shown.
            HideUnVisibleObject();
            JObject itemData = data as JObject;
            if (itemData == null)
            {
                return;
            }

            Vector2 tmp = Vector2.zero;
            string s = itemData["id"].ToString();
            // A missing "x" or "y" key throws in ToString and ends up in the catch; an empty
            // string leaves that coordinate at 0. float.Parse uses the current culture.
            string str = itemData["x"].ToString();
            if (str.Length > 0)
            {
                tmp.x = float.Parse(str);
            }
            
            str = itemData["y"].ToString();
            if (str.Length > 0)
            {
                tmp.y = float.Parse(str);
            }
            // Covers instances set up without Link, taking the UINode on the same game object.
            if (mNode == null)
            {
                mNode = GetComponent<UINode>();
            }
            mNode.id = itemData["id"].ToString();
            mMapType = itemData.Value<string>("mapType");
            
            int stepPro = 0;
            int cardPro = 0;
            // Regular cities take their progress and lock state from the item. When
            // QuestMainState.cityName is set, the map centers on the event ("cityEvent") or on the
            // city whose id matches. Otherwise each unlocked city with step progress under 100
            // asks the parent to center on it.
            if (mMapType != "cityEvent")
            {
                stepPro = itemData.Value<int>("stepProgress");
                cardPro = itemData.Value<int>("cardProgress");
                mCityLocked = bool.Parse(itemData["locked"].ToString());
                if (!string.IsNullOrEmpty(QuestMainState.cityName))
                {
                    if (QuestMainState.cityName == "cityEvent")
                    {
                        mParent.SetCityEventCenter();
                    }
                    else if (s == QuestMainState.cityName)
                    {
                        mParent.CenterPos(tmp);
                    }
                }
                else if (!mCityLocked && mParent != null && stepPro < 100)
                {
                    mParent.CenterPos(tmp);
                }

                mCityTimerBk.gameObject.SetActive(false);
                // The name comes from the localized key "quest.map.name." plus the id, falling
                // back to an empty string.
                string cityName = StringUtil.GetString("quest.map.name." + mNode.id, string.Empty);
                mCityName.text = cityName;
            }
            else
            {
                // The end time is now + countdown − 1 and overwrites any earlier entry for the
                // same id. For example, now 1000 and countdown 60 store 1059, and IsCityEnd turns
                // true from 1059.
                mCountdown = itemData.Value<int>("countdown");
                if (mCountDownTimeOut.ContainsKey (mNode.id)) {
                    mCountDownTimeOut [mNode.id] = FC.Time.Now + mCountdown - 1;
                } else {
                    mCountDownTimeOut.Add (mNode.id, FC.Time.Now + mCountdown - 1);
                }

                // A missing extraMapInfo throws on the next line and the catch logs it, leaving
                // the rest of this update undone.
                JToken extraMp = itemData.SelectToken ("extraMapInfo");
                mHideCountdown = extraMp.Value<int> ("hideCountdown");
                mHideDurtion = extraMp.Value<int> ("hideDurtion");

                mStatusImg.gameObject.SetActive (false);
                SetCityTimer ();

                // Event markers take their position from the item's x and y, since layout case 98
                // sets no node position.
                mNode.position = tmp;
                mCityName.text = extraMp.Value<string> ("name");
            }
            // These run in this order so the status step can override the city sprite visibility,
            // and the resize runs last so the backgrounds fit the name just set.
            SetCityIcon(itemData);
            SetCityStatusIcon(itemData, stepPro, cardPro);
            ReSizeLabelBk();
        }
        catch (System.Exception e)
        {
            FC.Debug.LogError("QuestCiytItemListDataLink Error " + e.Message + " stack trace is " + e.StackTrace);
        }
    }

    /// <summary>
    /// Asks the parent to refresh the map when the event timer finishes; a null parent makes this a
    /// no-op.
    /// </summary>
    private void OnTimerEnd()
    {
        if (mParent != null) {
            mParent.RefreshMap ();
        }
    }

    /// <summary>
    /// A positive countdown shows the timer and its background and starts it. If the countdown is
    /// not positive but the hide countdown is, both are hidden. If both are zero or less, their
    /// visibility is left as it was.
    /// </summary>
    private void SetCityTimer()
    {
        if (mCountdown > 0) {
            mCityTimerBk.gameObject.SetActive (true);
            mCityTimer.gameObject.SetActive (true);
            mCityTimer.SetTimer ((float)mCountdown, UITimer.TimerFormat.Auto1);
        } else if (mHideCountdown > 0) {
            mCityTimer.gameObject.SetActive (false);
            mCityTimerBk.gameObject.SetActive (false);
        }
    }

    private void HideUnVisibleObject()
    {
        if (mMapType == "cityEvent")
        {
            mCityImg.gameObject.SetActive(false);
        }
        else
        {
            mCityImg.gameObject.SetActive(true);
        }
    }

    private void OnCityClick(GameObject go)
    {
        // For event markers, an inactive timer is taken to mean the event has expired, and the
        // click shows the timeout dialog with the locked sound.
        if (mMapType == "cityEvent" && !mCityTimer.gameObject.activeSelf) {
            string content = StringUtil.GetString ("common.cityevent.timeout");
            ConfirmDialogeData confirmData = new ConfirmDialogeData(content);
            Facade.Instance.stateManager.PushState("confirmDialoge", confirmData);
            SoundHelper.PlaySFX ("UI/Quest/Map/Locked");
            return;
        }

        // Opening needs a non-empty id, an unlocked city and a subscribed SendAreaMsg; failing any
        // one of these shows the locked dialog.
        if (mNode.id.Length > 0 && !mCityLocked && SendAreaMsg != null)
        {
            SendAreaMsg(mNode.id, mMapType);
            mCurrentCityID = mNode.id;
            SoundHelper.PlaySFX("UI/Button/Tap");
        }
        else
        {
            string content = StringUtil.GetString("quest.map.lock");
            ConfirmDialogeData confirmData = new ConfirmDialogeData(content);
            Facade.Instance.stateManager.PushState("confirmDialoge", confirmData);
            SoundHelper.PlaySFX("UI/Quest/Map/Locked");
        }
    }

    /// <summary>
    /// For events, the default icon is applied only when extraMapInfo exists and cityIconName is
    /// empty. A non-empty name leaves mCityImg untouched here, and SetCityStatusIcon hides it for
    /// events anyway.
    /// </summary>
    private void SetCityIcon(JObject data)
    {
        if (mMapType == "cityEvent")
        {
            JToken extraMp = data.SelectToken("extraMapInfo");
            if (extraMp != null)
            {
                string cityIcon = extraMp.Value<string>("cityIconName");
                if (string.IsNullOrEmpty(cityIcon))
                {
                    SetDefaultCityIcon(data);
                }
            }
        }
        else
        {
            SetDefaultCityIcon(data);
        }
    }

    /// <summary>
    /// The sprite name is the item's id, so the atlas holds one sprite per city id; locked cities
    /// hide the image.
    /// </summary>
    private void SetDefaultCityIcon(JObject data)
    {
        if (mCityLocked)
        {
            mCityImg.gameObject.SetActive(false);
        }
        else
        {
            mCityImg.gameObject.SetActive(true);
            mCityImg.spriteName = data.Value<string>("id");
        }
    }

    /// <summary>
    /// First shows or hides the city image by lock state, then lets each map type override it.
    /// Events hide the city image and show an OTA texture from "ArtOTA/CityEvent/" plus
    /// eventIconName with a scale tween, or fall back to the default status when the name is empty.
    /// Guild markers read their crest from "crest" and log any parse error.
    /// </summary>
    private void SetCityStatusIcon(JObject data, int stepProgress, int cardProgress)
    {
        if (mCityLocked)
        {
            mCityImg.gameObject.SetActive(false);
        }
        else
        {
            mCityImg.gameObject.SetActive(true);
        }
        mCityEventStatus.gameObject.SetActive(false);
        if (mMapType == "cityEvent")
        {
            mCityImg.gameObject.SetActive(false);
            JToken extraMp = data.SelectToken("extraMapInfo");
            if (extraMp != null)
            {
                string cityStatus = extraMp.Value<string>("eventIconName");
                if (string.IsNullOrEmpty(cityStatus))
                {
                    SetDefaultCityStatusIcon(data, stepProgress, cardProgress);
                }
                else
                {
                    mCityEventStatus.gameObject.SetActive(true);
                    mCityEventStatus.SetOTAData("ArtOTA/CityEvent/" + cityStatus, string.Empty);
                    UITweenScale tween = mCityEventStatus.GetComponent<UITweenScale>();
                    tween.Play();
                }
            }
        }
        else if(mMapType == "guild" )
        {
            mStatusImg.gameObject.SetActive(false);
            mCityImg.gameObject.SetActive(false);
            CrestSetting crestSetting = null;
            try
            {

                if (data.SelectToken("crest") != null)
                {
                    crestSetting = new CrestSetting();                    
                    crestSetting.crestPrimaryColorID = data.SelectToken("crest").Value<int>("crestPrimaryColor");
                    crestSetting.crestEmblemID = data.SelectToken("crest").Value<int>("crestEmblem");
                    crestSetting.crestBaseColorID = data.SelectToken("crest").Value<int>("crestBaseColor");
                    crestSetting.crestStyleID = data.SelectToken("crest").Value<int>("crestStyleId");
                }
            }
            catch (Exception ex)
            {
                FC.Debug.LogError("map crest error  " + ex);
            }
            
            // The crest loads only outside GameStateFTE.IsInFte. The default crest is hidden at
            // once, and LoadAssets shows the real crest only if the prefab loads; with no crest
            // data the default crest shows instead.
            if (crestSetting != null && !GameStateFTE.IsInFte)
            {
                Coroutines.Run (LoadAssets (crestSetting));
                mDefaultGuildCrest.gameObject.SetActive(false);
            }
            else
            {
                mGuildCrestImg.gameObject.SetActive(false);
                mDefaultGuildCrest.gameObject.SetActive(true);
            }
        }
        else
        {
            SetDefaultCityStatusIcon(data, stepProgress, cardProgress);
        }
    }

    /// <summary>
    /// The checks run in priority order: locked, then step progress under 100 ("going", with a
    /// pulse tween if one is attached), then card progress under 100 ("normal"), else "perfect".
    /// For example, step 100 and card 80 give "normal". Event items pass 0 for both, so they read
    /// "going" unless locked.
    /// </summary>
    private void SetDefaultCityStatusIcon(JObject data, int stepProgress, int cardProgress)
    {
        mStatusImg.gameObject.SetActive(true);
        mGuildCrestImg.gameObject.SetActive(false);
        if (mCityLocked)
        {
            mStatusImg.spriteName = "locked";
        }
        else if (stepProgress < 100)
        {
            mStatusImg.spriteName = "going";
            UITweenScale tween = mStatusImg.GetComponent<UITweenScale>();
            if (tween != null)
            {
                tween.Play();
            }
        }
        else if (cardProgress < 100)
        {
            mStatusImg.spriteName = "normal";
        }
        else
        {
            mStatusImg.spriteName = "perfect";
        }
    }

    /// <summary>
    /// Returns the node's map position, or zero before a node is known.
    /// </summary>
    public Vector2 GetCityPos()
    {
        if (mNode != null)
        {
            return mNode.position;
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Checks the end time stored for the city last opened by a click; it returns false when that
    /// id has no entry, as for a regular city or before any click.
    /// </summary>
    public static bool IsCityEnd() {
        if (mCountDownTimeOut.ContainsKey (mCurrentCityID)) {
            return FC.Time.Now >= mCountDownTimeOut [mCurrentCityID];
        }

        return false;
    }
}
