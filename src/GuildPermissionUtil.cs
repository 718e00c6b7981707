/*
 * Reads per-rank guild permission values from the guildPermission table, keyed by member type.
 * Every public getter fetches the row through getPermission and returns one of its integer fields.
 * When the table or the row is missing, a getter returns 0, so callers cannot tell an absent row
 * from a configured 0.
 */
using FC;
using FC.UI;

public static class GuildPermissionUtil
{
    /// <summary>
    /// Returns null when the table itself is null or has no entry for this type; TryGetValue leaves
    /// gdsPer null on a miss.
    /// </summary>
    static GDS_GuildPermission getPermission(int memberType)
    {
        var t = GDSUtil.gdsVO.guildPermission;
        if(t == null)
        {
            return null;
        }

        GDS_GuildPermission gdsPer = null;
        t.TryGetValue(memberType, out gdsPer);

        return gdsPer;
    }

    /// <summary>
    /// Like every getter below, reads the config table on each call, so the values are never cached
    /// here.
    /// </summary>
    public static int GetBuyGuildGold(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.buyGuildGold;
    }

    /// <summary>
    /// Promote and Demote are separate fields, so the two can be configured differently for the
    /// same rank.
    /// </summary>
    public static int GetPromote(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.promote;
    }

    public static int GetDemote(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.demote;
    }

    public static int GetKick(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.kick;
    }

    public static int GetSummonBoss(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.summonBoss;
    }

    public static int GetInvite(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.invite;
    }

    public static int GetDisband(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.disband;
    }

    public static int GetCheckRequest(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.checkRequest;
    }

    public static int GetEditAnnouncement(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.editAnnouncement;
    }

    public static int GetEditDesc(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.editDesc;
    }

    public static int GetEditAlias(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.editAlias;
    }

    public static int GetEditJoinType(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.editJoinType;
    }

    public static int GetEditCrest(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.editCrest;
    }

    /// <summary>
    /// Returns the getGuild field, with the same 0 fallback.
    /// </summary>
    public static int GetGetGuild(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.getGuild;
    }
    /// <summary>
    /// Returns the memberPK field; a missing row also gives 0 here.
    /// </summary>
    public static int GetMemberPK(int memberType)
    {
        var per = getPermission(memberType);
        if (per == null)
        {
            return 0;
        }

        return per.memberPK;
    }
}
