/*
 * Builds the text of one guild activity-feed row from a GuildEvent. setContent picks a
 * localization key by event type and replaces raw IDs in a copy of the actor arguments with
 * localized names. It then prefixes the result with a relative time from GetDateSpan. Card-related
 * feeds also record a card ID and the Card forward type. The static helpers convert Unix seconds
 * and rank or join-rule codes, and GuildMemberItemDataLink reuses them.
 */
using System;
using FC;
using FC.UI;
using UnityEngine;

public class GuildEventItemDataLink : UIDataLink
{
    /// <summary>
    /// The kind of target a feed row can forward to. setContent sets Card together with keyData for
    /// card-related feeds.
    /// </summary>
    public enum ForwardType
    {
        Card,

        TypeCount
    }

    private GuildEvent eventData;
    private ForwardType eType;
    private string keyData;

    public override void OnDataChanged(object data)
    {
        // Data that is not a GuildEvent leaves eventData null, and setContent then returns without
        // touching the label.
        eventData = data as GuildEvent;

        UINode GuildEventItemNode = GetComponent<UINode>();
        UILabel GuildEventLabel = GuildEventItemNode.GetUINode("eventValue") as UILabel;

        setContent(GuildEventLabel);
    }

    void setContent(UILabel label)
    {
        if (eventData == null)
        {
            return;
        }
        // Works on a copy, so replacing entries with localized text leaves the raw IDs in
        // eventData.actor intact for the later reads of actor[1] and actor[2].
        var stringArr = eventData.actor.Clone() as string[];

        string tempString = string.Empty;
        string key = string.Empty;

        switch (eventData.type)
        {
            case (int)GuildEventDef.GuildFeedType.CreateGuild:
                key = "guild.feeds.create";
                break;
            case (int)GuildEventDef.GuildFeedType.Join:
                key = "guild.feeds.join";
                break;
            case (int)GuildEventDef.GuildFeedType.Left:
                key = "guild.feeds.left";
                break;
            case (int)GuildEventDef.GuildFeedType.Kick:
                key = "guild.feeds.kick";
                break;
            case (int)GuildEventDef.GuildFeedType.Promote:
                key = "guild.feeds.promote";
                // actor[2] is a rank code string and is replaced by its localized title; for
                // example, "2" becomes the officer title.
                stringArr[2] = GetTitleByType(eventData.actor[2]);
                break;
            case (int)GuildEventDef.GuildFeedType.Demote:
                key = "guild.feeds.demote";
                stringArr[2] = GetTitleByType(eventData.actor[2]);
                break;
            case (int)GuildEventDef.GuildFeedType.ChangeRule:
                key = "guild.feeds.joinRuleChange";
                stringArr[1] = GetJoinRuleByType(eventData.actor[1]);
                break;
            case (int)GuildEventDef.GuildFeedType.Annoucement:
                // Announcements return before any formatting, so the label keeps its previous
                // text.
                return;
            case (int)GuildEventDef.GuildFeedType.Summon:
                // A card forward is recorded only when a card ID is present, but the card-name
                // lookup below runs either way.
                if (eventData.actor[1] != null && eventData.actor[1].Length > 0)
                {
                    eType = ForwardType.Card;
                    keyData = eventData.actor[1];
                }
                key = "guild.feeds.summon";
                stringArr[1] = StringUtil.GetString("card.name." + eventData.actor[1]);
                break;
            case (int)GuildEventDef.GuildFeedType.DisbandGuild:
                key = "guild.feeds.disband";
                break;
            case (int)GuildEventDef.GuildFeedType.UnDisbandGuild:
                key = "guild.feeds.unDisband";
                break;
            case (int)GuildEventDef.GuildFeedType.Find:
                key = "guild.feeds.find";
                eType = ForwardType.Card;
                keyData = eventData.actor[1];
                stringArr[1] = StringUtil.GetString("card.name." + eventData.actor[1]);
                break;
            case (int)GuildEventDef.GuildFeedType.FindScroll:
                key = "guild.feeds.scrollFound";
                stringArr[1] = StringUtil.GetString("item.name." + eventData.actor[1]);
                break;
            case (int)GuildEventDef.GuildFeedType.BossStart:
                key = "guild.feeds.bossStart";
                // For a boss start, the card ID to forward sits at actor[2], while actor[1] is the
                // boss ID that is turned into its name.
                if (eventData.actor[2] != null && eventData.actor[2].Length > 0)
                {
                    eType = ForwardType.Card;
                    keyData = eventData.actor[2];
                }
                stringArr[1] = StringUtil.GetString("boss.name." + eventData.actor[1]);
                break;
            case (int)GuildEventDef.GuildFeedType.BossEnd:
                // Uses a mail template. Both actor[0] (the boss ID) and actor[1] (the result code)
                // are replaced by localized text.
                key = "mail.bossEnd.body";
                stringArr[0] = StringUtil.GetString("boss.name." + eventData.actor[0]);
                stringArr[1] = StringUtil.GetString("guild.boss.result_" + eventData.actor[1]);
                break;
            case (int)GuildEventDef.GuildFeedType.EditDescriptions:
                key = "guild.feeds.editDescriptions";
                break;
            case (int)GuildEventDef.GuildFeedType.Arena5StarCard:
                if (eventData.actor[1] != null && eventData.actor[1].Length > 0)
                {
                    eType = ForwardType.Card;
                    keyData = eventData.actor[1];
                }
                key = "guild.feeds.gacha5starCard";
                stringArr[1] = StringUtil.GetString("card.name." + eventData.actor[1]);
                break;
            case (int)GuildEventDef.GuildFeedType.Arena6StarCard:
                if (eventData.actor[1] != null && eventData.actor[1].Length > 0)
                {
                    eType = ForwardType.Card;
                    keyData = eventData.actor[1];
                }
                key = "guild.feeds.gacha6starCard";
                stringArr[1] = StringUtil.GetString("card.name." + eventData.actor[1]);
                break;
            case (int)GuildEventDef.GuildFeedType.BuyGuildGold:
                key = "guild.feeds.buyGuildGold";
                break;
            case (int)GuildEventDef.GuildFeedType.ArenaReward:
                key = "guild.feeds.getArenaMight";
                break;
            case (int)GuildEventDef.GuildFeedType.QuestReward:
                key = "guild.feeds.questGetGuildGold";
                break;
            default:
                // An unknown type only logs here; key keeps its initial value and still goes to
                // StringUtil.GetString below.
                FC.Debug.Log("type:" + eventData.type);
                break;
        }

        // The adjusted copy supplies the template's arguments, and two spaces separate the time
        // prefix from the message.
        tempString = StringUtil.GetString(key, stringArr);
        tempString = GetDateSpan(eventData.create) + "  " + tempString;

        label.SetData(tempString);
    }

    /// <summary>
    /// An event at least one full day old shows a localized day count, floored: 36 hours is 1.5
    /// days, which shows as 1. A younger event shows its own creation time, converted to local time
    /// and formatted as a short time string.
    /// </summary>
    public string GetDateSpan(int create)
    {
        DateTime now = DateTime.UtcNow;
        DateTime last = fromUnixTime_UTC(create);

        TimeSpan span = now - last;

        int timeData = 0;
        string timeString = string.Empty;
        if (span.TotalDays >= 1)
        {
            timeData = Mathf.FloorToInt((float)span.TotalDays);
            timeString = StringUtil.GetString("guild.members.lastLogin_ago", timeData);
        }
        else
        {
            var tt = PrivetorLab.Core.KTime.FromUnixTime(create).ToLocalTime();

            string otherT = tt.ToShortTimeString();
            timeString = otherT;
        }

        return timeString;
    }

    /// <summary>
    /// Adds the given seconds to midnight, 1 January 1970. GetDateSpan and the member last-login
    /// label subtract this value from DateTime.UtcNow.
    /// </summary>
    public static DateTime fromUnixTime_UTC(int d)
    {
        DateTime time = DateTime.MinValue;
        time = new DateTime(1970, 1, 1).AddSeconds(d);
        return time;
    }

    /// <summary>
    /// Rank codes "1", "2" and "3" map to the leader, officer and elite titles. Any other string,
    /// null included, gives the member title.
    /// </summary>
    public static string GetTitleByType(string type)
    {
        if (type == "1")
        {
            return StringUtil.GetString("guild.title.leader");
        }
        else if (type == "2")
        {
            return StringUtil.GetString("guild.title.officer");
        }
        else if (type == "3")
        {
            return StringUtil.GetString("guild.title.elite");
        }
        return StringUtil.GetString("guild.title.member");
    }

    /// <summary>
    /// "1" gives the open join rule and "2" the approval rule; every other value, null included,
    /// gives the invite-only rule.
    /// </summary>
    public static string GetJoinRuleByType(string type)
    {
        if (type == "1")
        {
            return StringUtil.GetString("guild.rule.anyone");
        }
        else if (type == "2")
        {
            return StringUtil.GetString("guild.rule.approval");
        }
        return StringUtil.GetString("guild.rule.invite");
    }
}
