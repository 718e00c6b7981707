using FC.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// One squad's panel on the battle screen, bound to the squad in the battle store
/// ("battle.selfSquads.squad_N"). It shows the squad's HP as "HP/maxHP" (ID_HP) and as a bar
/// (ID_HPBar), its attack (ID_ATK) and its leader's picture (ID_Leader, the first card), each
/// when the panel has that node, and follows the squad as the battle changes it. SetActive(true)
/// marks the squad that is acting: ID_Focus shows while it is.
/// </summary>
public class UIDataLinkTeam : UIDataLink
{
    private int index_;
    private bool isBoss_;
    private bool active_;
    private int hp_;
    private int maxHP_;
    private int atk_;

    /// <summary>The squad's number (squad_N).</summary>
    public int index
    {
        get { return index_; }
    }

    public bool isBoss
    {
        get { return isBoss_; }
    }

    /// <summary>True while the squad is the one acting.</summary>
    public bool isActive
    {
        get { return active_; }
    }

    public int HP
    {
        get { return hp_; }
    }

    public int maxHP
    {
        get { return maxHP_; }
    }

    public int ATK
    {
        get { return atk_; }
    }

    public void SetActive(bool active)
    {
        active_ = active;
        UINode focus = Find("ID_Focus");
        if (focus != null)
        {
            focus.gameObject.SetActive(active);
        }
    }

    public override void OnDataChanged(object data)
    {
        JObject squad = data as JObject;
        hp_ = 0;
        maxHP_ = 0;
        atk_ = 0;
        if (squad != null)
        {
            hp_ = FC.Util.ParseInt(squad["HP"], 0);
            maxHP_ = FC.Util.ParseInt(squad["maxHP"], hp_);
            atk_ = FC.Util.ParseInt(squad["ATK"], 0);
        }

        UINode node = Find("ID_HP");
        if (node != null)
        {
            node.SetData(hp_ + "/" + maxHP_);
        }
        node = Find("ID_HPBar");
        if (node != null)
        {
            node.SetData(maxHP_ > 0 ? (float)hp_ / maxHP_ : 0f);
        }
        node = Find("ID_ATK");
        if (node != null)
        {
            node.SetData(atk_);
        }
    }

    private UINode Find(string id)
    {
        return node_ != null ? node_.GetUINode(id) : null;
    }

    public static UIDataLinkTeam Link(UINode node, string dsID, string path, int index, bool isBoss)
    {
        UIDataLinkTeam link = node.GetComponent<UIDataLinkTeam>();
        if (link == null)
        {
            link = node.gameObject.AddComponent<UIDataLinkTeam>();
        }
        link.node_ = node;
        link.index_ = index;
        link.isBoss_ = isBoss;
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();

        UINode leader = node.GetUINode("ID_Leader");
        if (leader != null)
        {
            UIDataLinkPicture.Link(leader, dsID, path + ".cards[0]");
        }
        link.SetActive(link.active_);
        return link;
    }
}
