/*
 * Tests that drive the shop through the harness's text commands ("click", "frames") and read back
 * a screen dump whose lines start with a kind such as "text" or "dialog". They check the packs,
 * prices, coin count and ad rows the shop shows, and how a paid or unpaid billing answer changes
 * the coins and the pro status. Start returns a save folder, and passing it back to Start checks
 * what a fresh launch reads from the same saves.
 */
using System.Linq;
using Soomla.Store;
using Xunit;
using static Harness;

public class ShopTests
{
    /// <summary>
    /// Keeps the dump's lines in their order, so index 0 and index 7 below are the first and last
    /// of the eight packs.
    /// </summary>
    static string[] Lines(string prefix) { return Show().Split('\n').Where(l => l.StartsWith(prefix)).ToArray(); }

    [Fact]
    public void TheShopShowsThePacksByAmountTheCoinsAndThePromoBanner()
    {
        Start();
        Run("click Shop");
        IAPDialog shop = Find<IAPDialog>();
        // Assert.Equal on sequences compares element by element, so this also requires the packs
        // to appear in ascending amount.
        Assert.Equal(new[] { 10, 50, 100, 150, 200, 250, 500, 1000 }.Select(n => "text Title: X " + n), Lines("text Title: "));
        Assert.Equal("text Price: $0.99", Lines("text Price: ")[0]);
        Assert.Equal("text Price: $74.99", Lines("text Price: ")[7]);
        Assert.Contains("text CreditsText: 10", Show());
        Assert.Contains("text NoMoreAds: No more ads", Show());
        Assert.Contains("dialog PromoBanner", Show());
        Assert.Contains("text ProPrice: $0.99", Show());
        // Frames are run after the click so the dialog has time to close before the dump is
        // checked for any dialog at all.
        Run("click Close", "frames 20");
        Assert.DoesNotContain("dialog", Show());
        Assert.False(shop.dailogBG.activeSelf);
    }

    [Fact]
    public void TheBillingAnswersUnpaidAndNothingIsGiven()
    {
        Start();
        Run("click Shop", "click Buy 3", "click BuyPro");
        // Splitting on the phrase gives one more piece than it has occurrences, so 2 means the Buy
        // and BuyPro clicks each got exactly one unpaid answer.
        Assert.Equal(2, Log.ToString().Split("the billing answered unpaid").Length - 1);
        // The 10 coins the shop showed at start are unchanged.
        Assert.Equal(10, DataManager.Instance.PlayerData.Credits);
        Assert.False(DataManager.Instance.HasPro());
        Assert.Contains("text CreditsText: 10", Show());
        Assert.Contains("text NoMoreAds", Show());
        Assert.Contains("dialog PromoBanner", Show());
    }

    [Fact]
    public void APaidPurchaseGivesTheCoinsAndMakesThePlayerPro()
    {
        string folder = Start();
        Soomla.Billing.Paid = true;
        Run("click Shop", "click Close", "frames 20");
        // Coins given straight through the store, outside the shop: 10 at start, plus 5 here, plus
        // pack 0's 10 makes the 25 asserted below.
        StoreInventory.GiveItem("currency_coins", 5);
        Run("click Shop", "click Buy 0", "frames 20");
        Assert.Equal(25, DataManager.Instance.PlayerData.Credits);
        Assert.Contains("text CreditsText: 25", Show());
        Assert.Contains("text MapCredits: 25", Show());
        // Buying coins alone is enough to make the player pro and clear the ads.
        Assert.True(DataManager.Instance.HasPro());
        Assert.Contains("[Ads] all ads cleared", Log.ToString());
        Assert.DoesNotContain("text NoMoreAds", Show());
        Run("click Close", "frames 20", "click Shop", "click BuyPro", "frames 20");
        // BuyPro adds exactly one pro_package item.
        Assert.Equal(1, StoreInventory.GetItemBalance("pro_package"));
        Assert.DoesNotContain("dialog PromoBanner", Show());
        // Relaunching from the same folder shows that pro status and coins were saved, and that no
        // ads load for a pro player.
        Start(folder);
        Assert.True(DataManager.Instance.HasPro());
        Assert.Contains("text MapCredits: 25", Show());
        Assert.DoesNotContain("[Ads] banner and interstitial loaded", Log.ToString());
    }

    [Fact]
    public void AdsShowForAPlayerWithoutProAndTheMapReloadsTheInterstitial()
    {
        string folder = Start();
        Run("click Level0-0", "click Pause", "click Quit");
        Assert.Contains("[Ads] interstitial shown", Log.ToString());
        Assert.Contains("[Ads] interstitial loaded", Log.ToString());
        // Pro granted straight through the store, so the relaunch below shows no ad loading or
        // showing at all.
        StoreInventory.GiveItem("pro_package", 1);
        Start(folder);
        Run("click Level0-0", "click Pause", "click Quit");
        Assert.DoesNotContain("[Ads] banner and interstitial loaded", Log.ToString());
        Assert.DoesNotContain("interstitial", Log.ToString());
    }

    [Fact]
    public void AnalyticsLogTheMenuTheLevelsAndTheScreens()
    {
        Start();
        Run("click Level1-0");
        // Called directly, with no shop click, to check the screen and Facebook entries on their
        // own.
        IABHandler.Instance.LogScreen("Shop");
        IABHandler.Instance.LogFacebook();
        Assert.Contains("[Analytics] screen MainMenu", Log.ToString());
        Assert.Contains("[Analytics] event Level/Play/Episode: 1 Level: 0/1", Log.ToString());
        Assert.Contains("[Analytics] screen Shop", Log.ToString());
        Assert.Contains("[Analytics] event Facebook/Clicked/Log in/0", Log.ToString());
    }
}
