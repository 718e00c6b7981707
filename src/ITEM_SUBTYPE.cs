/// <summary>
/// The subType of a reward or cost entry, read against its ITEM_TYPE; the values are
/// PropertyUtil's ids.
/// </summary>
public enum ITEM_SUBTYPE
{
    /// <summary>The mini-game token item (ITEM_TYPE.SYS_ITEM).</summary>
    ITEM_MINIGAME_TOKEN_001 = PropertyUtil.miniGameTokenID,

    /// <summary>Gems (ITEM_TYPE.SYS_GEM).</summary>
    ITEM_GEM_NORMAL = PropertyUtil.SubTypeGems
}
