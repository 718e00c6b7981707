/// <summary>
/// Names for the kinds of guild feed event, as the feed list tells them apart.
/// </summary>
public static class GuildEventDef
{
    /// <summary>
    /// The type of a GuildEvent: each value is the GuildEventType constant the server sends for it.
    /// </summary>
    public enum GuildFeedType
    {
        CreateGuild = GuildEventType.GUILD_CREATE,
        Join = GuildEventType.GUILD_JOIN,
        Left = GuildEventType.GUILD_LEFT,
        Kick = GuildEventType.GUILD_KICK,
        Promote = GuildEventType.GUILD_PROMOTE,
        Demote = GuildEventType.GUILD_DEMOTE,
        ChangeRule = GuildEventType.GUILD_JOIN_RULE_CHANGE,
        Annoucement = GuildEventType.GUILD_EDIT_ANNOUNCE,
        Summon = GuildEventType.CARD_SUMMON,
        Find = GuildEventType.CARD_FIND,
        DisbandGuild = GuildEventType.GUILD_DISBAND,
        UnDisbandGuild = GuildEventType.GUILD_UNDISBAND,
        FindScroll = GuildEventType.ITEM_FOUND,
        BossStart = GuildEventType.BOSS_UNLEASH,
        BossEnd = GuildEventType.BOSS_END,
        EditDescriptions = GuildEventType.GUILD_EDIT_DESCR,
        Arena5StarCard = GuildEventType.GUILD_MEMBER_GACHA_5STAR_CARD,
        Arena6StarCard = GuildEventType.GUILD_MEMBER_GACHA_6STAR_CARD,
        BuyGuildGold = GuildEventType.GUILD_MEMBER_BUY_GUILD_GOLD,
        ArenaReward = GuildEventType.GUILD_MEMBER_GET_ARENA_MIGHT,
        QuestReward = GuildEventType.GUILD_MEMBER_QUEST_GET_GUILD_GOLD
    }
}
