/*
 * Each test logs in, opens the inventory from the sidebar's sixth entry, reads labels by path with
 * GameRun.Text, and checks requests through GameRun.Sent.
 */
using Xunit;

/// <summary>
/// The inventory (sidebar "inventory"): items and gift cards; using an item.
/// </summary>
[Collection("Engine")]
public class InventoryTests
{
    private static GameRun OpenInventory()
    {
        GameRun game = new GameRun();
        game.LogIn();
        game.Click("Menu_List[5]");
        // The third slot showing X3 means the inventory reply has been laid out.
        game.RunUntil(() => game.Text("iv_item_root[2]/itemNum") == "X3");
        return game;
    }

    [Fact]
    public void UsingTheGoldPackSpendsItAndTheGiftTabShowsTheGiftCards()
    {
        using (GameRun game = OpenInventory())
        {
            // The fourth slot holds item 8. Using it sends inventoryUse with that id, raises gold
            // to 6000, and drops the slot count to 4 of 20.
            game.Click("iv_item_root[3]");
            Assert.Equal("item.name.8", game.Text("iv_select_name"));
            game.Click("iv_use_button");
            game.RunUntil(() => game.Text("iv_info_gold") == "6000");
            Assert.Equal("8", game.Sent("inventoryUse")["itemId"]);
            Assert.Equal("4/20", game.Text("iv_info"));

            // The gift tab lists the gift cards in place of the items.
            game.Click("card_tab_btn");
            Assert.Equal("card.name.1004", game.Text("iv_item_root[0]/cardName"));
            Assert.Equal("card.name.1005", game.Text("iv_item_root[1]/cardName"));
        }
    }

    [Fact]
    public void ACountAboveTheStackSizeShowsFullStacksAndThenTheRest()
    {
        // Only the reply's count for the subType 1 item changes, from 2 to 25.
        using (GameRun game = new GameRun(GameRun.RepliesWith("getPrivateInventory.json", "\"subType\": 1, \"count\": 2", "\"subType\": 1, \"count\": 25")))
        {
            game.LogIn();
            game.Click("Menu_List[5]");
            game.RunUntil(() => !string.IsNullOrEmpty(game.Text("iv_item_root[1]/itemNum")));
            // At 10 per slot, 25 fills three slots as 10, 10 and 5, and the next item's 2 follows
            // in the fourth slot. Seven of the 20 slots are then in use.
            Assert.Equal("X10", game.Text("iv_item_root[0]/itemNum"));
            Assert.Equal("X10", game.Text("iv_item_root[1]/itemNum"));
            Assert.Equal("X5", game.Text("iv_item_root[2]/itemNum"));
            Assert.Equal("X2", game.Text("iv_item_root[3]/itemNum"));
            Assert.Equal("7/20", game.Text("iv_info"));
        }
    }

    [Fact]
    public void ABattlePointPotionIsRefusedWhileBattlePointsAreFull()
    {
        using (GameRun game = OpenInventory())
        {
            // The first item is selected when the inventory opens. With battle points full, Use
            // opens a confirm dialog and sends no inventoryUse request.
            Assert.Equal("item.name.1", game.Text("iv_select_name"));
            game.Click("iv_use_button", "confirmDialoge");
            Assert.Equal("inventory.energy.full", game.Text("ConfirmDialoge_Desc"));
            Assert.DoesNotContain(game.server.Requests, r => r.Id == "inventoryUse");
        }
    }
}
