/*
 * Shows a popup with another guild's details. A getOtherGuild server reply pushes this state with
 * the reply JSON. OnEnter stores that JSON in a data store, fills the labels, and starts a
 * coroutine that loads the crest preview prefab and applies crest IDs read from the same JSON.
 * Clicking the status icon reads the stored JSON back to choose a description, so the data store
 * has to stay registered until OnLeave removes it.
 */
using UnityEngine;
using System.Collections;

using Newtonsoft.Json.Linq;

using FC;
using FC.UI;
using FC.Net;
using FC.DS;
using FC.State;

public class GameStateOtherGuildInfo : GameState
{
    public const string StateName = "OtherGuildInfo";
    public const string DataStore_OtherGuildInfo = "DataStore_OtherGuildInfo";
    public override string id { get { return StateName; } }

    UIReference mGuildCrestImg;//logo

    public override void Initialize()
    {
    }

    /// <summary>
    /// Returning false keeps the screen below visible behind this popup.
    /// </summary>
    public override bool HidePrevious
    {
        get
        {
            return false;
        }
    }

    void RegisterDataStore()
    {
        CreateDataStoreJson(DataStore_OtherGuildInfo);
    }

    void UnRegisterDataStore()
    {
        DeleteDataStore(DataStore_OtherGuildInfo);
    }

    protected override void OnEnter(object data)
    {
        if (data == null)
        {
            return;
        }

        // A payload that is not a JSON object ends entry before any data store or screen is
        // created.
        JObject jsonObj = data as JObject;
        if (jsonObj == null)
        {
            return;
        }

        // first register datastore
        RegisterDataStore();

        // The JSON is stored under the empty path, so the whole object becomes the root value that
        // ShowStateDes reads later.
        GetDataStore(DataStore_OtherGuildInfo).SetValue(string.Empty, jsonObj);

        UIScreen root = CreateScreen(this.id);
        InitUI(jsonObj, root);

        // The mask screen has click enabled and is pushed before the info screen, and both are
        // pushed with the same value, 18.
        UIScreen mask = CreateScreen("ScreenMask");

        mask.click = true;

        PushScreen(mask, 18);

        PushScreen(root, 18);
    }

    void Close(GameObject obj)
    {
        PopState();
    }

    protected override void OnLeave()
    {
        // first unregister datastore
        UnRegisterDataStore();

        // Removes the mask and info screens that OnEnter created.
        ClearScreensCreated();
	}

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "getOtherGuild":
                {
                    {
                        // Pushes this state with the reply JSON as its OnEnter payload.
                        GameState.PushState(StateName, data);
                        return true;
                    }
                }

            default:
                return false;
        }
    }

    void InitUI(JObject data, UIScreen root)
    {
        JObject jsonObj = data;

        UILabel guildName = root.GetUINode("ID_Name") as UILabel;
        guildName.SetData(jsonObj.Value<string>("name"));

        UILabel guildRank = root.GetUINode("ID_Rank") as UILabel;
        guildRank.SetData(jsonObj.Value<string>("rank"));

        UILabel guildMight = root.GetUINode("ID_Might") as UILabel;
        guildMight.SetData(jsonObj.Value<string>("mights"));

        UILabel guildLevel = root.GetUINode("ID_Level") as UILabel;
        guildLevel.SetData(jsonObj.Value<string>("level"));

        UILabel guildMember = root.GetUINode("ID_Member") as UILabel;
        // Shows the current and maximum member counts, for example 12 / 30.
        guildMember.SetData(jsonObj.Value<string>("members") + " / " + jsonObj.Value<string>("maxMember"));

        UISpriteAtlas guildState = root.GetUINode("ID_State") as UISpriteAtlas;
        // activeStatus drives both this sprite and the text that ShowStateDes chooses.
        guildState.SetData(jsonObj.Value<string>("activeStatus"));

        UIEventListener uiEve = UIEventListener.Get(guildState.gameObject);
        uiEve.onClick = ShowStateDes;

        UILabel guildDes = root.GetUINode("ID_Description") as UILabel;
        guildDes.SetData(jsonObj.Value<string>("description"));

        UINode nodeClose = root.GetUINode("ID_Close");//close btn
        UIEventListener uiEven = UIEventListener.Get(nodeClose.gameObject);
        uiEven.onClick = Close;

		 // 设置Emblem
        mGuildCrestImg = root.GetUINode("ID_Crest") as UIReference;//logo

        // Only the two colors, the emblem and the style are read from the JSON; the shape ID stays
        // at the constructor's 0.
        CrestSetting crestSetting = null;
        crestSetting = new CrestSetting();
        crestSetting.crestPrimaryColorID = jsonObj.Value<int>("crestPrimaryColor");
        crestSetting.crestEmblemID = jsonObj.Value<int>("crestEmblem");
        crestSetting.crestBaseColorID = jsonObj.Value<int>("crestBaseColor");
        crestSetting.crestStyleID = jsonObj.Value<int>("crestStyleId");

        // The crest is drawn only after the coroutine has finished loading the prefab.
        Coroutines.Run(LoadAssets(crestSetting));
    }

    private void ShowStateDes(GameObject obj)
    {
        DataStore ds = GameState.GetDataStore(DataStore_OtherGuildInfo);
        JObject jsonObj = ds.GetValue(string.Empty) as JObject;
        string state = jsonObj.Value<string>("activeStatus");

        string activeDesc = string.Empty;
        // Statuses "1", "2" and "3" map to the active, negative and silence text keys; any other
        // value opens the dialog with an empty message.
        switch (state)
        {
            case ("1"):
                activeDesc = StringUtil.GetString("guild.leaderboard.guildActive");
                break;
            case ("2"):
                activeDesc = StringUtil.GetString("guild.leaderboard.guildNegative");
                break;
            case ("3"):
                activeDesc = StringUtil.GetString("guild.leaderboard.guildSilence");
                break;
        }

        ConfirmDialogeData confirmData = new ConfirmDialogeData(activeDesc,
                                                                     string.Empty,
                                                                     ConfirmDialogeData.ButtonFlag.OK,
                                                                     null);

        GameState.PushState("confirmDialoge", confirmData);
    }

    IEnumerator LoadAssets(CrestSetting crestSetting)
    {
        // Waits for the crest preview prefab to load into the reference node before refObject is
        // used.
        yield return Coroutines.Run(UIHelper.SetOTAPrefabAsync(mGuildCrestImg, GuildCrestUtil.OTA_CrestPreviewPath));

        // If loading produced no refObject, the crest node is left as it was and no crest is
        // drawn.
        if (mGuildCrestImg.refObject != null)
        {
            mGuildCrestImg.gameObject.SetActive(true);
            GuildCrestUtil.UpdateCrestPreview(mGuildCrestImg.refObject, crestSetting);
        }
    }
}
