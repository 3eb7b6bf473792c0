/*
 * Checks the store and ad-removal purchases through UnityPurchasing. A purchase stays unpaid
 * unless ApproveNextPurchase is called just before the buy click. The tests check boosts, the ad
 * flag, the analytics log and that a paid result survives a restart. The last test covers the info
 * panel and how Escape closes it, then the store.
 */
using System.Linq;
using System.Reflection;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests
{
    [Fact]
    public void StoreShowsPricesAndAnUnpaidPurchaseChangesNothing()
    {
        TestGame.Start();
        TestGame.Click("btn_store");
        var screen = UnityEngine.EnginePlayer.Screen();
        // The five items cost 0.99 to 4.99 in order, read from the screen dump.
        for (var i = 0; i < 5; i++)
            Assert.Contains("txt_price: $" + i + ".99", screen);
        Assert.Equal("Best score: 0", TestGame.Text("txt_best_score"));
        Assert.True(TestGame.Shown("txt_our_game"));
        Assert.False(TestGame.Shown("btn_restore purchases"));

        TestGame.Click("item2/btn_buy");
        // _sku is private, so it is read by reflection to build the expected log line; renaming
        // the field breaks this at run time.
        var sku = typeof(StoreItem).GetField("_sku", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TestGame.Screen.GetNode("item2").GetComponent<StoreItem>());
        Assert.Contains("Billing: purchase of " + sku + " not paid", TestGame.Log.ToString());
        Assert.All(DataStorage.Player.Boosts, b => Assert.Equal(0, b));
        Assert.False(DataStorage.Player.OffAdv);
        Assert.False(TestGame.Shown("buy"));
    }

    [Fact]
    public void PaidBoostIsSetTurnsAdsOffAndIsSaved()
    {
        var save = TestGame.Start();
        TestGame.Click("btn_store");
        // Approval is set right before the click it applies to.
        UnityPurchasing.ApproveNextPurchase();
        TestGame.Click("item2/btn_buy");
        // Buying item2 adds one boost at index 2 and also turns ads off; the item then has a "buy"
        // image.
        Assert.Equal(new[] { 0, 0, 1, 0, 0 }, DataStorage.Player.Boosts);
        Assert.True(DataStorage.Player.OffAdv);
        Assert.NotNull(TestGame.Screen.GetNode("item2").GetComponent<StoreItem>().GetChild<UnityEngine.UI.Image>("buy"));
        Assert.Contains("GameAnalytics: inapp2", TestGame.Log.ToString());

        TestGame.Start(save);
        Assert.Equal(new[] { 0, 0, 1, 0, 0 }, DataStorage.Player.Boosts);
        Assert.True(DataStorage.Player.OffAdv);
    }

    [Fact]
    public void PaidAdRemovalOnlyTurnsAdsOff()
    {
        TestGame.Start();
        TestGame.Click("btn_settings");
        UnityPurchasing.ApproveNextPurchase();
        TestGame.Click("btn_disable_ads");
        Assert.True(DataStorage.Player.OffAdv);
        Assert.All(DataStorage.Player.Boosts, b => Assert.Equal(0, b));
        Assert.False(TestGame.Shown("btn_disable_ads"));
    }

    [Fact]
    public void InfoNodeShowsTheBoostsTextsAndClosesByButtonOrEscape()
    {
        TestGame.Start();
        TestGame.Click("btn_store");
        TestGame.Click("item3/btn_info");
        Assert.True(TestGame.Shown("node_info"));
        Assert.Equal("Revenge", TestGame.Text("txt_name"));
        Assert.Equal("+50 energy each time an enemy strikes your base.", TestGame.Text("txt_desc"));
        TestGame.Click("btn_close");
        Assert.False(TestGame.Shown("node_info"));

        TestGame.Click("item0/btn_info");
        Assert.Equal("Reserves", TestGame.Text("txt_name"));
        // The first Escape closes only the info node and leaves the store open; the second returns
        // to the menu.
        UnityEngine.EnginePlayer.ReleaseKey(UnityEngine.KeyCode.Escape);
        TestGame.Run(0.5f);
        Assert.False(TestGame.Shown("node_info"));
        Assert.IsType<StoreWnd>(TestGame.Screen);
        UnityEngine.EnginePlayer.ReleaseKey(UnityEngine.KeyCode.Escape);
        TestGame.Run(0.5f);
        Assert.IsType<MenuWnd>(TestGame.Screen);
    }
}
