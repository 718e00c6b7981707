/*
 * Runs the world (realm) switching dialog. OnEnter takes a WorldChangeData, puts its WorldInfo
 * into a per-entry class data store and stamps each realm with the current world id from the
 * "login" store. It then binds the realm list to "RealmsInfo" through WorldChangeItemDataLink and
 * listens for that link's click event. OnSelectRealm chooses a warning or a confirmation from the
 * realm's status and whether it has a character. A confirmed choice sends "changeLoginServer", and
 * a Result of 1 in the reply closes the dialog, clears the chat cache and restarts the game.
 * OnLeave deletes the store again.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

using FC.State;
using FC.DS;
using FC.Net;
using FC.UI;
using FC;

class GameStateWorldChange : GameState
{
    public const string StateName = "WorldChange";

    public const string DataStore_WorldChange = "DataStoreWorldChange";
    private WorldChangeData worldChangeData;

    /// <summary>
    /// Current world from the login data; clicks on this id only show a warning.
    /// </summary>
    private int curWorldID = 0;

    UIScrollGrid serverList;
    UIScreen     backMaskScreen;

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

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnEnter(object data)
    {
        worldChangeData = data as WorldChangeData;
        // Without data the state creates no store and no screen.
        if (worldChangeData == null)
        {
            FC.Debug.LogWarning("Hey bro, the worldChangeData is null");
            return;
        }

        // The store is created before initDataStore, whose GetDataStore lookup and null check
        // would otherwise skip setting the value.
        registerDataStore();
        initDataStore(worldChangeData);

        UIScreen screen = CreateScreen(StateName);

        serverList = screen.GetUINode("ItemList") as UIScrollGrid;
        // The event name must equal WorldChangeItemDataLink.Event_ClickWorldChangeItem, and the
        // handler's int, status and bool parameters match the order of the values that link emits.
        UICustomListLink.Link<WorldChangeItemDataLink>(serverList, DataStore_WorldChange, "RealmsInfo").actions.On("ClickWorldChangeItem", new FC.Action <int,RealmInfo.EWorldStatus,bool>(OnSelectRealm));
        UINode closeNode = screen.GetUINode("CloseBtn");
        UIEventListener closeEvent = UIEventListener.Get(closeNode.gameObject);
        closeEvent.onClick = OnClickCloseBtn;

        // The mask screen is pushed before the list screen, and both use layer 18.
        ShowMask(true);
        PushScreen(screen, 18);
    }

    protected override void OnLeave()
    {
        // Deleting the store here pairs with registerDataStore in OnEnter, so each entry starts
        // with a new store.
        ClearScreensCreated();
        unregisterDataStore();
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            // The event is consumed whatever the result. Only a Result of 1 pops the dialog,
            // clears the chat cache and restarts; any other result leaves the list open.
            case "changeLoginServer":
                {
                    int resultCode = data.Value<int>("Result");
                    if (resultCode == 1)
                    {
                        PopState();
                        GameStateChatDialoge.clearChatContentCache();
                        AppMgr.RestartGame(true);
                    }
                }
                return true;

            default:
                return false;
        }
    }

    private void ShowMask(bool show)
    {
        if (show)
        {
            backMaskScreen = CreateScreen("ScreenMask");
            PushScreen(backMaskScreen, 18);
        }
        else
        {
            RemoveScreen("ScreenMask", 18);
        }
    }

    private void registerDataStore()
    {
        CreateDataStoreClass<WorldInfo>(DataStore_WorldChange);
    }

    private void unregisterDataStore()
    {
        DeleteDataStore(DataStore_WorldChange);
    }

    /// <summary>
    /// If worldInfo is null, the store is left without a value and the list has nothing to show.
    /// </summary>
    private void initDataStore(WorldChangeData data)
    {
        if (data.worldInfo == null)
        {
            return;
        }
        // Each realm carries the current world id so its item link can show SelectedMask when
        // CurWorldID equals WorldID.
        curWorldID = getWorldString();
        foreach (var v in data.worldInfo.RealmsInfo)
        {
            v.CurWorldID = curWorldID;
        }

        DataStore ds = GetDataStore(DataStore_WorldChange);
        if (null != ds)
        {
            ds.SetValue(string.Empty, data.worldInfo);
        }
    }

    private int getWorldString()
    {
        int world = 0;
        DataStore loginDS = Facade.Instance.dataStoreManager.GetDataStore("login");
        JObject loginInfo = loginDS.GetValue(string.Empty) as JObject;
        world = loginInfo.Value<int>("world");
        return world;
    }

    private void OnClickCloseBtn(GameObject obj)
    {
        PopState();
    }

    /// <summary>
    /// isInvalid comes from the item link and is true when the realm's player name is empty or "-",
    /// that is, when there is no character in that world.
    /// </summary>
    public void OnSelectRealm(int worldID, RealmInfo.EWorldStatus worldStatus, bool isInvalid)
    {
        // The current world is checked first, before any status.
        if (worldID == curWorldID)
        {
            string content = StringUtil.GetString("serverlist.warning1");
            ConfirmDialogeData data = new ConfirmDialogeData
                (content, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
            GameState.PushState("confirmDialoge", data);
            return;
        }

        switch (worldStatus)
        {
            case RealmInfo.EWorldStatus.EWS_Suspend:
                // A suspended world can be switched to only with an existing character; without
                // one, warning5 is shown.
                if(isInvalid)
                {
                    string content = StringUtil.GetString("serverlist.warning5", RealmInfo.GetWorldName(worldID));
                    ConfirmDialogeData data = new ConfirmDialogeData
                        (content, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
                    GameState.PushState("confirmDialoge", data);
                }
                else
                {
                    switchWorld(worldID);
                }
                break;
            case RealmInfo.EWorldStatus.EWS_Smooth:
                // A smooth world without a character leads to the account-creation prompt instead
                // of the switch prompt.
                if (isInvalid)
                {
                    creatAccount(worldID);
                }
                else
                {
                    switchWorld(worldID);
                }
                break;
            case RealmInfo.EWorldStatus.EWS_Disable:
            case RealmInfo.EWorldStatus.EWS_Maintenance:
                {
                    string content = StringUtil.GetString("serverlist.warning2", RealmInfo.GetWorldName(worldID));
                    ConfirmDialogeData data = new ConfirmDialogeData
                        (content, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
                    GameState.PushState("confirmDialoge", data);
                }
                break;
        }
    }

    /// <summary>
    /// The request is sent only when the player answers yes; the reply comes back as
    /// "changeLoginServer" in OnNetEvent.
    /// </summary>
    private void switchWorld(int destWorldID)
    {
        string content = StringUtil.GetString("serverlist.warning4", RealmInfo.GetWorldName(destWorldID));
        ConfirmDialogeData data = new ConfirmDialogeData
            (content, string.Empty, ConfirmDialogeData.ButtonFlag.Both, (bool yes) =>
        {
            if (yes)
            {
                var req = GameState.GetRequest("changeLoginServer");
                if (null != req)
                {
                    req.AddData("desiredWorld", destWorldID.ToString());
                    GameState.SendRequest(req);
                }
            }
        });
        GameState.PushState("confirmDialoge", data);
    }

    /// <summary>
    /// Sends the same "changeLoginServer" request as switchWorld; only the confirmation text
    /// (warning6) differs.
    /// </summary>
    private void creatAccount(int destWorldID)
    {
        string content = StringUtil.GetString("serverlist.warning6", RealmInfo.GetWorldName(destWorldID));
        ConfirmDialogeData data = new ConfirmDialogeData
            (content, string.Empty, ConfirmDialogeData.ButtonFlag.Both, (bool yes) =>
            {
                if (yes)
                {
                    var req = GameState.GetRequest("changeLoginServer");
                    if (null != req)
                    {
                        req.AddData("desiredWorld", destWorldID.ToString());
                        GameState.SendRequest(req);
                    }
                }
            });
        GameState.PushState("confirmDialoge", data);
    }
}
