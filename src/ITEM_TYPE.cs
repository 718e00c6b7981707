/// <summary>
/// The type of a reward or cost entry; the values are PropertyUtil's types (GDS_TYPE's T_ITEM,
/// T_CARD and T_PLAYERINFO are the same three).
/// </summary>
public enum ITEM_TYPE
{
    SYS_ITEM = PropertyUtil.TypeItem,
    SYS_CARD = PropertyUtil.TypeCard,

    /// <summary>Gems are a player resource.</summary>
    SYS_GEM = PropertyUtil.TypeRes
}
