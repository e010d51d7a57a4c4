/*
 * Exercises IAPController and MCGIAPUtility from the start menu: which products are declared,
 * purchases that fail unless UnityPurchasing.ApproveNextPurchase was called for that product
 * first, and restore. The constructor clears the store's static fields and reruns MCGIAPUtility's
 * static initializer, so a test starts only with what PlayerPrefs holds. Restart, sometimes
 * followed by another FreshProcessStatics, checks that a purchase's grant is read back in a new
 * run. Results come from GameSettings.preferences, menu objects and the OnPurchaseFailed lines in
 * Host.Log.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class PurchaseTests : GameTest
{
    private const string RestoreSucceeded = "In App Purchases have been successfully restored!";

    public PurchaseTests()
    {
        FreshProcessStatics();
    }

    // A new run of the app starts without a store and reads the bought unlocks back from PlayerPrefs.
    private static void FreshProcessStatics()
    {
        foreach (var name in new[] { "m_StoreController", "m_StoreExtensionProvider" })
        {
            // Setting both private static fields to null by reflection leaves IAPController with
            // no store controller or extension provider.
            typeof(IAPController).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        // Invoking the type initializer with a null target reruns MCGIAPUtility's static setup, so
        // its state is built again from what was saved.
        typeof(MCGIAPUtility).TypeInitializer.Invoke(null, null);
    }

    // The menu, with the store's IAPController in the PersistentSettings scene it loads.
    private StartGameController Menu()
    {
        StartGameScene.Register();
        Host.RegisterScene("PersistentSettings", () =>
        {
            new GameObject("Settings").AddComponent<SettingsController>();
            new GameObject("IAP").AddComponent<IAPController>();
        });
        Host.LoadFirstScene("StartGame");
        Host.RunFrames(3);
        return StartGameController.Instance;
    }

    private static int Failures()
    {
        // Counts the log lines the store writes for a refused purchase. One unapproved buy adds
        // exactly one.
        return Host.Log.Count(l => l.StartsWith("OnPurchaseFailed: FAIL"));
    }

    [Fact]
    public void StoreDeclaresProductsAndGrantsCoinsOnlyWhenApproved()
    {
        Menu();
        IStoreController store = null;
        IAPController.Instance.UseStoreController(s => store = s);
        // Along with the three named products, the nine skins skin001 to skin009 must exist, and
        // tour03 must not be declared.
        var declared = new[] { "10coins", "removetheads", "tour02" }.Concat(Enumerable.Range(1, 9).Select(i => "skin00" + i));
        Assert.All(declared, id => Assert.NotNull(store.products.WithID(id)));
        Assert.Null(store.products.WithID("tour03"));

        IAPController.Instance.BuyCoins10();
        // Unapproved, the buy fails and grants nothing. An approval covers only the next purchase,
        // so the third buy adds no coins, and the 10 coins survive a restart.
        Assert.Equal(0, GameSettings.preferences.coins);
        Assert.Equal(1, Failures());

        UnityPurchasing.ApproveNextPurchase("10coins");
        IAPController.Instance.BuyCoins10();
        Assert.Equal(10, GameSettings.preferences.coins);
        IAPController.Instance.BuyCoins10();
        Assert.Equal(10, GameSettings.preferences.coins);
        Restart();
        Assert.Equal(10, GameSettings.preferences.coins);
    }

    [Fact]
    public void RemoveAdsSetsShowAdsAndHidesTheMenuButton()
    {
        var menu = Menu();
        Assert.True(menu.removeAdsButton.activeSelf);
        IAPController.Instance.BuyRemoveAds();
        Host.RunFrames(1);
        // The unapproved buy leaves showAds at 0 and the button shown. The approved one sets it to
        // 1 and hides the button after a frame.
        Assert.Equal(0, GameSettings.preferences.showAds);
        Assert.True(menu.removeAdsButton.activeSelf);

        UnityPurchasing.ApproveNextPurchase(IAPController.PRODUCT_REMOVE_ADS);
        IAPController.Instance.BuyRemoveAds();
        Host.RunFrames(1);
        Assert.Equal(1, GameSettings.preferences.showAds);
        Assert.False(menu.removeAdsButton.activeSelf);
        Restart();
        Assert.Equal(1, GameSettings.preferences.showAds);
    }

    [Fact]
    public void SkinBoughtTwiceIsSavedOnce()
    {
        Menu();
        IAPController.Instance.BuySkin("skin003");
        Assert.DoesNotContain("skin003", GameSettings.preferences.skins);
        for (int i = 0; i < 2; i++)
        {
            UnityPurchasing.ApproveNextPurchase("skin003");
            IAPController.Instance.BuySkin("skin003");
        }
        Restart();
        // Two approved purchases of the same skin leave one entry in the saved list.
        Assert.Single(GameSettings.preferences.skins, "skin003");
    }

    [Fact]
    public void TourUnlockIsBoughtThroughTheCourseSelectAndSurvivesARestart()
    {
        Menu();
        var select = new GameObject("CourseSelect").AddComponent<SelectCourseTour>();
        select.unlockIAPPanel = new GameObject("UnlockPanel");

        select.OnUnlockClick(1);
        // With a store present, the click hides the panel even though the purchase was refused.
        Assert.False(select.unlockIAPPanel.activeSelf);
        Assert.False(MCGIAPUtility.IsTourUnlocked(1));

        select.unlockIAPPanel.SetActive(true);
        UnityPurchasing.ApproveNextPurchase("tour02");
        select.OnUnlockClick(1);
        Assert.False(select.unlockIAPPanel.activeSelf);
        // Unlock click 1 buys tour02, and the unlock for tour 1 is read back after the restart and
        // reload. Tour 2 stays locked.
        Assert.True(MCGIAPUtility.IsTourUnlocked(1));

        Restart();
        FreshProcessStatics();
        Assert.True(MCGIAPUtility.IsTourUnlocked(1));
        Assert.False(MCGIAPUtility.IsTourUnlocked(2));
    }

    [Fact]
    public void UnlockClickWithoutAStoreKeepsThePanel()
    {
        var select = new GameObject("CourseSelect").AddComponent<SelectCourseTour>();
        select.unlockIAPPanel = new GameObject("UnlockPanel");
        select.OnUnlockClick(1);
        // No menu was loaded here, so IAPController has no store and the click leaves the panel
        // open.
        Assert.True(select.unlockIAPPanel.activeSelf);
    }

    [Theory]
    [InlineData(RuntimePlatform.IPhonePlayer, true)]
    [InlineData(RuntimePlatform.OSXPlayer, true)]
    [InlineData(RuntimePlatform.Android, false)]
    public void RestoreIsOfferedOnlyOnApplePlatforms(RuntimePlatform platform, bool apple)
    {
        var menu = Menu();
        Application.platform = platform;
        IAPController.Instance.RestorePurchases();
        Host.RunFrames(2);
        // The store answers after the call has returned, so nothing has failed when it is read.
        Assert.Equal(apple, menu.purchaseRestoreSuccess.activeSelf);
        Assert.False(menu.purchaseRestoreError.activeSelf);
        Assert.Equal(apple, menu.purchaseRestoreSuccess.getAllChildComponents<Text>().Single().text == RestoreSucceeded);
        FreshProcessStatics();
        // Reloading the statics shows that the restored flag was saved, not just held in memory.
        Assert.Equal(apple, MCGIAPUtility.PurchasesRestored.Value);
        Assert.False(MCGIAPUtility.IsTourUnlocked(1));
    }
}
