/*
 * One shop entry parsed from the item store's items array; the shop lists entries with
 * client_enable 1 and refreshes itemCount after purchases.
 */
using Newtonsoft.Json.Linq;

public class ShopItemsData
{
	public int itemId;
	public string itemName;
	public string description;
	public string itemType;
	public string content;
	public string baseGem;
	public int points;
	public int enable;
	public int useNow;
	public int guild;
    public int client_enable;
    public int itemCount;
}
