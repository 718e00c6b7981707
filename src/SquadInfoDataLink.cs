using FC.UI;

/// <summary>
/// Shows a squad's summary (a SquadInfoData) on a node: "squadHp", "squadAtk", the squad number
/// "squadIndex", its rank letter "squadRank" (hidden before a rank), "squadLock" while the squad is
/// locked, "squadLeader" on the leading squad, "squadClan" when all its cards share a clan, "squadFlag"
/// with the leader's clan, and its combos in the list "squadCombo" (one ComboItemDatalink each, opening
/// the combo's details on a tap when canClick is set). Every node is optional. Used alone on the
/// squad editor and as the item of the squad list on the party screen.
/// </summary>
public class SquadInfoDataLink : UIDataLink
{
    /// <summary>Rank letters by rank level (DeckProxy.GetSquadRankLevelByStar), as the deck rank shows them.</summary>
    private static readonly string[] RankNames = new string[] { "e", "d", "c", "b", "a", "s", "ss", "sss" };

    private bool canClick_ = true;

    public static SquadInfoDataLink Link(UINode go, string dsID, string path, bool canClick)
    {
        SquadInfoDataLink link = go.GetComponent<SquadInfoDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<SquadInfoDataLink>();
        }
        link.node_ = go;
        link.canClick_ = canClick;
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }

    public override void OnDataChanged(object data)
    {
        if (node_ == null)
        {
            node_ = GetComponent<UINode>();
        }
        SquadInfoData info = data as SquadInfoData;
        if (node_ == null || info == null)
        {
            return;
        }
        ShowNode("squadHp", true, info.Hp);
        ShowNode("squadAtk", true, info.Atk);
        ShowNode("squadIndex", true, info.index);
        bool ranked = info.squadRank >= 0 && info.squadRank < RankNames.Length;
        ShowNode("squadRank", ranked, ranked ? RankNames[info.squadRank] : null);
        ShowNode("squadLock", info.locked, null);
        ShowNode("squadLeader", info.isLeader, null);
        ShowNode("squadClan", info.squadClan > 0, info.squadClan);
        ShowNode("squadFlag", info.squadFlag > 0, info.squadFlag);

        UINode comboNode = node_.GetUINode("squadCombo");
        UIListBase combos = comboNode as UIListBase;
        if (combos == null && comboNode != null)
        {
            combos = comboNode.GetComponent<UIListBase>();
        }
        if (combos != null)
        {
            int count = info.teamCombo != null ? info.teamCombo.Count : 0;
            combos.count = count;
            for (int i = 0; i < count; i++)
            {
                UINode item = combos.GetItem(i);
                if (item != null)
                {
                    ComboItemDatalink.Link(item, dataStoreID_, ValuePath("teamCombo[" + i + "]"), canClick_);
                }
            }
        }
    }

    /// <summary>The store path of a member of the squad info.</summary>
    private string ValuePath(string member)
    {
        return string.IsNullOrEmpty(dataPath_) ? member : dataPath_ + "." + member;
    }
}
