/*
 * Binds one row of a guild list. A row is either a guild entry or a show-more placeholder, chosen
 * by GuildItemData.showMore. OnDataChanged fills the labels only for guild entries, wires both
 * click targets and shows exactly one of the NormalPal and Showmore nodes. Clicks reach the owner
 * through actions.Emit, using the two event-name constants.
 */
using FC.UI;
using FC;

using UnityEngine;
using Newtonsoft.Json.Linq;

public class GuildItemData
{
    public GuildItem item = null;
    public bool showMore = false;
}

public class GuildItemDataLink : UIDataLink
{
    public const string Event_ClickNormalPal = "ClickNormalPal";
    public const string Event_ClickShowMore = "ClickShowMore";

    private GuildItemData guildItemData;

    public override void OnDataChanged(object data)
    {
        guildItemData = data as GuildItemData;
        // Null or wrongly typed data returns before any listener is wired or any visibility
        // changes.
        if (guildItemData == null)
        {
            return;
        }

        UINode GuildItemNode = GetComponent<UINode>();
        if (!guildItemData.showMore)
        {
            setContent(GuildItemNode);
        }

        // Both listeners are reassigned on every change, replacing earlier handlers, even on the
        // node that ends up hidden.
        UINode normalNode = GuildItemNode.GetUINode("NormalPal");
        UIEventListener normalNodeListener = UIEventListener.Get(normalNode.gameObject);
        normalNodeListener.onClick = OnClickNormalPadNode;

        UINode showmore = GuildItemNode.GetUINode("Showmore");
        normalNodeListener = UIEventListener.Get(showmore.gameObject);
        normalNodeListener.onClick = OnClickShowMoreNode;

        normalNode.gameObject.SetActive(!guildItemData.showMore);
        showmore.gameObject.SetActive(guildItemData.showMore);
    }

    private void setContent(UINode root)
    {
        if (guildItemData.item == null)
        {
            return;
        }
        UILabel index = root.GetUINode("index") as UILabel;
        index.SetData(guildItemData.item.rank);

        UILabel name = root.GetUINode("name") as UILabel;
        name.SetData(guildItemData.item.name);

        UILabel members = root.GetUINode("members") as UILabel;
        string memberString = guildItemData.item.members + "/" + guildItemData.item.maxMember;
        members.SetData(memberString);

        UILabel might = root.GetUINode("might") as UILabel;
        might.SetData(guildItemData.item.mights.ToString());

        UILabel rule = root.GetUINode("rule") as UILabel;
        // joinType 1, 2 and 3 map to the open, approval and invite-only rules. Any other value
        // logs an error and leaves the rule label's previous text.
        switch(guildItemData.item.joinType)
        {
            case 1:
                rule.SetData(StringUtil.GetString("guild.rule.anyone"));
                break;
            case 2:
                rule.SetData(StringUtil.GetString("guild.rule.approval"));
                break;
            case 3:
                rule.SetData(StringUtil.GetString("guild.rule.invite"));
                break;
            default:
                FC.Debug.LogError("error join type! value: " + guildItemData.item.joinType);
                break;
        }
    }

    private void OnClickNormalPadNode(GameObject obj)
    {
        if (guildItemData == null)
        {
            return;
        }
        // Sends the bound GuildItem, which is null for a row bound without an item.
        actions.Emit<GuildItem>(Event_ClickNormalPal, guildItemData.item);
    }

    private void OnClickShowMoreNode(GameObject obj)
    {
        actions.Emit(Event_ClickShowMore);
    }
}
