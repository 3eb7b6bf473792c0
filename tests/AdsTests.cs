using GoogleMobileAds.Api;
using Xunit;

public class AdsTests
{
    [Fact]
    public void BannerInBattleAndInterstitialsUnlessAdsAreOff()
    {
        TestGame.Start();
        TestGame.Battle();
        Assert.EndsWith("Ads: banner shown\n", TestGame.Log.ToString().Replace("\r", ""));
        var shown = InterstitialAd.ShownCount;
        TestGame.Click("btn_pause");
        Assert.Equal(shown + 1, InterstitialAd.ShownCount);
        TestGame.Click("btn_menu");
        Assert.EndsWith("Ads: banner hidden\n", TestGame.Log.ToString().Replace("\r", ""));

        DataStorage.Player.OffAdv = true;
        TestGame.Log.GetStringBuilder().Clear();
        TestGame.Battle();
        TestGame.Click("btn_pause");
        Assert.DoesNotContain("banner shown", TestGame.Log.ToString());
        Assert.Equal(shown + 1, InterstitialAd.ShownCount);
    }

    [Fact]
    public void TurnOffStopsInterstitials()
    {
        TestGame.Start();
        AdsManager.TurnOff();
        TestGame.Battle();
        var shown = InterstitialAd.ShownCount;
        TestGame.Click("btn_pause");
        Assert.Equal(shown, InterstitialAd.ShownCount);
    }
}
