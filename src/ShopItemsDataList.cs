/// <summary>
/// The items of the gem shop; the shop store holds one at its root, the items at "list".
/// </summary>
public class ShopItemsDataList : DataList<ShopItemsData>
{
}
