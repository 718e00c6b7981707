/// <summary>
/// The items of the guild shop, initial items before normal ones; the shop store holds one at its
/// root, the items at "list".
/// </summary>
public class GuildShopItemDataList : DataList<GuildShopItem>
{
}
