using FC.UI;

/// <summary>
/// The team bonus panel: shows the skill of a team bonus (a ComboItemVO) on the screen, its icon
/// "bonusIcon" (the skill image), rarity "bonusRarity", name "bonusName" and description
/// "bonusDesc" from the string table ("skill.name.&lt;id&gt;", "skill.desc.&lt;id&gt;"). A bonus the
/// design data does not know still shows its name and description by id. Every node is optional.
/// </summary>
public class TeamBonusDataLink : UIDataLink
{
    public static TeamBonusDataLink DataLink(UINode go, string dsID, string path)
    {
        TeamBonusDataLink link = go.GetComponent<TeamBonusDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<TeamBonusDataLink>();
        }
        link.node_ = go;
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }

    public override void OnDataChanged(object data)
    {
        ComboItemVO bonus = data as ComboItemVO;
        if (node_ == null || bonus == null)
        {
            return;
        }
        SkillVO skill = GDSUtil.getSkill(bonus.skill);
        UINode icon = node_.GetUINode("bonusIcon");
        if (icon != null)
        {
            icon.SetData(skill != null ? skill.skillImg : bonus.skill);
        }
        UINode rarity = node_.GetUINode("bonusRarity");
        if (rarity != null)
        {
            rarity.gameObject.SetActive(skill != null && !string.IsNullOrEmpty(skill.rarity));
            if (skill != null)
            {
                rarity.SetData(skill.rarity);
            }
        }
        UINode name = node_.GetUINode("bonusName");
        if (name != null)
        {
            name.SetData(StringUtil.GetString("skill.name." + bonus.skill));
        }
        UINode desc = node_.GetUINode("bonusDesc");
        if (desc != null)
        {
            desc.SetData(StringUtil.GetString("skill.desc." + bonus.skill));
        }
    }
}
