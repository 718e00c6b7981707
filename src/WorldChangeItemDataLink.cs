/*
 * Fills one row of the world list from a RealmInfo, with a status icon, world name, language,
 * character name, last-login time and a current-world mask. It keeps the RealmInfo so that a click
 * can emit the world id, status and a no-character flag to whoever listens on its actions, as
 * GameStateWorldChange does.
 */
using UnityEngine;
using FC.UI;
using FC.DS;
using FC;
using FC.State;
using Newtonsoft.Json.Linq;

public class WorldChangeItemDataLink : UIDataLink
{
    /// <summary>
    /// GameStateWorldChange subscribes to this name, so the two must stay equal.
    /// </summary>
    public const string Event_ClickWorldChangeItem = "ClickWorldChangeItem";

    /// <summary>
    /// Sprite names set on the status icon for each status group.
    /// </summary>
    private const string WorldStatus_Busy  = "busy";
    private const string WorldStatus_Close = "close";
    private const string WorldStatus_Good  = "good";

    private RealmInfo realmInfo;

    public override void OnDataChanged(object data)
    {
        // On null data the field is cleared, so later clicks are ignored and the row keeps its
        // previous contents.
        realmInfo = data as RealmInfo;
        if (realmInfo == null)
        {
            FC.Debug.LogWarning("the realmInfo is null...");
            return;
        }

        UINode ui = GetComponent<UINode>();
        // The click handler is rebound on every data change, replacing any earlier one.
        UIEventListener.Get(ui.gameObject).onClick = onClickItem;

        UISpriteAtlas statusIcon = ui.GetUINode("worldStatusIcon") as UISpriteAtlas;
        setStatusIcon(statusIcon);

        UILabel worldName = ui.GetUINode("WorldNameValue") as UILabel;
        string wName = RealmInfo.GetWorldName(realmInfo.WorldID);
        worldName.SetData(wName);

        UILabel lang = ui.GetUINode("langValue") as UILabel;
        string strLang = RealmInfo.GetLanguageName(realmInfo.Language);
        lang.SetData(strLang);

        UILabel role = ui.GetUINode("roleValue") as UILabel;
        UILabel time = ui.GetUINode("lastLoginValue") as UILabel;
        // A realm without a character shows "-" for both the role and the last login.
        if (isInValidPlayerName(realmInfo.PlayerName))
        {
            role.SetData("-");
            time.SetData("-");
        }
        else
        {
            role.SetData(realmInfo.PlayerName);

            var strTime = RealmInfo.GetDurationFromLastLogin(realmInfo.SecondsSinceLastLogin);
            time.SetData(strTime);
        }

        UINode mask = ui.GetUINode("SelectedMask");
        // CurWorldID was stamped on every realm by the state, so only the current world's row
        // shows the mask.
        if (realmInfo.CurWorldID == realmInfo.WorldID)
        {
            mask.gameObject.SetActive(true);
        }
        else
        {
            mask.gameObject.SetActive(false);
        }
    }

    private void setStatusIcon(UISpriteAtlas icon)
    {
        if (null == icon)
        {
            return;
        }
        // Both EWS_Disable and EWS_Maintenance use the "close" sprite.
        switch (realmInfo.WorldStatus)
        {
            case RealmInfo.EWorldStatus.EWS_Suspend:
                icon.spriteName = WorldStatus_Busy;
                break;
            case RealmInfo.EWorldStatus.EWS_Smooth:
                icon.spriteName = WorldStatus_Good;
                break;
            case RealmInfo.EWorldStatus.EWS_Disable:
            case RealmInfo.EWorldStatus.EWS_Maintenance:
                icon.spriteName = WorldStatus_Close;
                break;
        }
    }

    private bool isInValidPlayerName(string playerName)
    {
        // A null name is not treated as invalid, because only an empty string or "-" matches.
        return (playerName == string.Empty || playerName == "-");
    }

    private void onClickItem(GameObject obj)
    {
        if (realmInfo == null)
        {
            return;
        }
        bool isInvalidRole = isInValidPlayerName(realmInfo.PlayerName);
        // The argument order (world id, status, no-character flag) must match OnSelectRealm's
        // parameters.
        actions.Emit(Event_ClickWorldChangeItem, realmInfo.WorldID, realmInfo.WorldStatus, isInvalidRole);
    }
}
