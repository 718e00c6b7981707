/*
 * Drives the item shop through a logged-in game. The first test buys one summon stone and checks
 * the request, the new count and the gem labels. The second raises an item's amount past the 100
 * gems held, so the buy opens the gem shop instead, where a package purchase fails and the balance
 * stays at 100. Screen text is read through Label, which looks up the topmost node of a name.
 */
using System.Linq;
using FC;
using Xunit;
using static JobSteps;

/// <summary>
/// The item shop from the sidebar, and gems through the payment stand-in, which never pays.
/// </summary>
[Collection("Engine")]
public class ShopTests
{
    [Fact]
    public void BuyingASummonStoneAsksTheServerAndTheShopShowsTheNewCountAndGems()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            Tap(game, "Menu_List[6]");
            game.RunUntil(() => game.Top == "shop" && Shows("ItemName: \"item.name.4\""));
            Assert.Equal("3", Label("ShopItemList[2]/CurItemNum"));

            Tap(game, "ShopItemList[2]/BuyItem");
            // Waits on the count label reaching 4 before looking at requests; Single then also
            // requires that exactly one itemBuy was sent.
            game.RunUntil(() => Label("ShopItemList[2]/CurItemNum") == "4");
            GameServer.ReceivedRequest buy = game.server.Requests.Single(r => r.Id == "itemBuy");
            Assert.Equal("4", buy.Fields["itemId"]);
            Assert.Equal("1", buy.Fields["itemCount"]);
            // The balance falls from the 100 gems the player starts with to 95.
            Assert.Equal("95", Label("CurGems"));
        }
    }

    [Fact]
    public void ItemsDearerThanTheGemsOpenTheGemShopWhosePurchaseEndsUnpaid()
    {
        using (GameRun game = new GameRun())
        {
            game.LogIn();
            Tap(game, "Menu_List[6]");
            game.RunUntil(() => game.Top == "shop" && Shows("ItemName: \"item.name.30\""));
            for (int i = 0; i < 3; i++)
            {
                Tap(game, "ShopItemList[3]/Amount_Plus_Button");
            }
            // The total for the raised amount, 120, is more than the 100 gems held.
            Assert.Equal("120", Label("ShopItemList[3]/ItemPrice"));

            Tap(game, "ShopItemList[3]/BuyItem");
            game.RunUntil(() => game.Top == "payment" && Shows("ItemPrice: \"$4.99\""));
            // An unaffordable buy sends nothing to the server.
            Assert.DoesNotContain(game.server.Requests, r => r.Id == "itemBuy");

            Tap(game, "PackageList[1]/BuyBtn");
            game.RunUntil(() => Shows("ConfirmDialoge_Desc: \"payment.failed\""));
            Assert.Equal("100", Facade.Instance.dataStoreManager.GetValue("playerinfo", "gems").ToString());
        }
    }

    private static string Label(string name)
    {
        // Null while something (the busy overlay) lies over it.
        UnityEngine.GameObject go = FC.UI.UITouch.FindTopmost(name);
        // Returns null both when no node is found and when it has no UILabel, so waits that
        // compare against a value simply keep polling.
        FC.UI.UILabel label = go == null ? null : go.GetComponent<FC.UI.UILabel>();
        return label == null ? null : label.text;
    }
}
