/*
 * Binds one guild member row: name, level, a rank title that prefers the guild's custom alias, and
 * a relative last-login label. OnDataChanged copies uid, type and name into fields, so a click can
 * emit Event_ClickGuildMember without reading memberData again. EnableSelectedMask toggles a
 * highlight node found during binding.
 */
using System;
using FC;
using FC.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// A member record plus the guild's custom title for each rank. A null or empty alias means the
/// default localized title is used.
/// </summary>
public class GuildMemberItemData
{
    public GuildMemberVO member = null;

    public string leaderAlias;
    public string officerAlias;
    public string eliteAlias;
    public string memberAlias;
}

public class GuildMemberItemDataLink : UIDataLink
{
    public const string Event_ClickGuildMember = "ClickGuildMember";

    public int member_uid = 0;
    int member_type = 0;
    string member_name = string.Empty;

    private GuildMemberItemData memberData;
    private UINode selectedMask = null;

    public override void OnDataChanged(object data)
    {
        memberData = data as GuildMemberItemData;
        if (memberData == null)
        {
            return;
        }

        // These copies are exactly what OnClickGuildMember sends.
        member_uid = memberData.member.uid;
        member_type = memberData.member.memberType;
        member_name = memberData.member.name;

        UINode nameItemNode = GetComponent<UINode>();

        selectedMask = nameItemNode.GetUINode("SelectedMask");

        UILabel name = nameItemNode.GetUINode("PlayerName") as UILabel;
        name.SetData(memberData.member.name);

        UILabel title = nameItemNode.GetUINode("titleValue") as UILabel;
        setTitle(title);

        UILabel level = nameItemNode.GetUINode("Levels") as UILabel;
        level.SetData(memberData.member.level);

        UILabel login = nameItemNode.GetUINode("lastLogin") as UILabel;
        setLastLogin(login);

        UIEventListener listener = UIEventListener.Get(nameItemNode.gameObject);
        listener.onClick = OnClickGuildMember;
    }

    void setTitle(UILabel label)
    {
        // Types 1 to 4 are leader, officer, elite and member, and any other type is shown like 4.
        // A non-empty alias wins; for example, officerAlias "Captain" replaces the officer title.
        switch(memberData.member.memberType)
        {
            case 1:
                string leaderTitle = (memberData.leaderAlias != null && memberData.leaderAlias.Length > 0) ? memberData.leaderAlias : StringUtil.GetString("guild.title.leader");
                label.SetData(leaderTitle);
                break;
            case 2:
                string officetTitle = (memberData.officerAlias != null && memberData.officerAlias.Length > 0) ? memberData.officerAlias : StringUtil.GetString("guild.title.officer");
                label.SetData(officetTitle);
                break;
            case 3:
                string eliteTitle = (memberData.eliteAlias != null && memberData.eliteAlias.Length > 0) ? memberData.eliteAlias : StringUtil.GetString("guild.title.elite");
                label.SetData(eliteTitle);
                break;
            case 4:
                string memberTitle = (memberData.memberAlias != null && memberData.memberAlias.Length > 0) ? memberData.memberAlias : StringUtil.GetString("guild.title.member");
                label.SetData(memberTitle);
                break;
            default:
                string defaultTitle = (memberData.memberAlias != null && memberData.memberAlias.Length > 0) ? memberData.memberAlias : StringUtil.GetString("guild.title.member");
                label.SetData(defaultTitle);
                break;
        }
    }

    void setLastLogin(UILabel label)
    {
        var now = DateTime.UtcNow;
        var last = GuildEventItemDataLink.fromUnixTime_UTC(memberData.member.lastLogin);

        var span = now - last;

        int timeData = 0;

        // Checked in order: more than 9 days gives a fixed text, 1 to 9 days a floored day count
        // (2.7 days shows 2), at least an hour a floored hour count, and under an hour another
        // fixed text. Exactly 9 days still shows 9.
        if (span.TotalDays > 9)
        {
            label.SetData(StringUtil.GetString("guild.members.lastLogin_ago3"));
        }
        else if (span.TotalDays >= 1)
        {
            timeData = Mathf.FloorToInt((float)span.TotalDays);
            label.SetData(StringUtil.GetString("guild.members.lastLogin_ago", timeData));
        }
        else if (span.TotalHours >= 1)
        {
            timeData = Mathf.FloorToInt((float)span.TotalHours);
            label.SetData(StringUtil.GetString("guild.members.lastLogin_ago2", timeData));
        }
        else
        {
            label.SetData(StringUtil.GetString("guild.members.lastLogin_0"));
        }

    }

    public void EnableSelectedMask(bool flag)
    {
        // Uses Unity's object check, so this does nothing before a bind has found the mask or
        // after the mask is destroyed.
        if (selectedMask)
        {
            selectedMask.gameObject.SetActive(flag);
        }
    }

    public void OnClickGuildMember(GameObject obj)
    {
        actions.Emit(Event_ClickGuildMember, member_uid, member_type, member_name);
    }
}
