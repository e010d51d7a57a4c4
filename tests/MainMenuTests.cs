/*
 * Starts the StartGame scene with stub scenes that record each load and checks the main menu: one
 * panel is shown at a time, buttons load their scenes, the menu is listed once after focus
 * changes, the tour argument sets the player count and mode, a menu opened after a course goes
 * back to its tour, mute is kept, the prize and spin buttons follow their times, and the reset
 * buttons clear saved data. StartMenu registers the stubs and loads the menu; Restart between
 * steps makes later checks read from saved preferences.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest
{
    private readonly List<string> loaded = new List<string>();

    private StartGameController StartMenu()
    {
        StartGameScene.Register();
        foreach (var scene in new[] { "PersistentSettings", "Tour01", "Tour03", "SpinForPrize", "BonusRound", "CollectPrize", "Course" })
        {
            Host.RegisterScene(scene, () =>
            {
                loaded.Add(scene);
                if (scene == "PersistentSettings")
                {
                    // The PersistentSettings stub also creates a SettingsController, so loading
                    // the settings scene gives the menu one.
                    new GameObject("Settings").AddComponent<SettingsController>();
                }
            });
        }
        Host.LoadFirstScene("StartGame");
        Host.RunFrames(2);
        return StartGameController.Instance;
    }

    private static string[] Shown(StartGameController menu)
    {
        // Shown returns the names of the active panels, in this order.
        var panels = new[] { menu.mainPanel, menu.localPlayerPanel, menu.settingsPanel, menu.shopPanel, menu.tourPanel, menu.creditsPanel, menu.loadingPanel };
        return panels.Where(p => p.activeSelf).Select(p => p.name).ToArray();
    }

    [Fact]
    public void MenuButtonsShowOnePanelAndLoadTheirScenes()
    {
        var menu = StartMenu();
        Assert.Equal(new[] { "MainPanel" }, Shown(menu));
        // On a plain start the menu shows only the main panel and loads only PersistentSettings.
        Assert.Equal(new[] { "PersistentSettings" }, loaded);

        menu.showSettingsPanel();
        Assert.Equal(new[] { "SettingsPanel" }, Shown(menu));
        menu.showShopPanel();
        Assert.Equal(new[] { "ShopPanel" }, Shown(menu));
        menu.showCreditsPanel();
        Assert.Equal(new[] { "CreditsPanel" }, Shown(menu));
        menu.showLocalPlayerPanel();
        Assert.Equal(new[] { "LocalPlayerPanel" }, Shown(menu));
        menu.showTourPanel("1");
        Assert.Equal(new[] { "TourPanel" }, Shown(menu));
        menu.showMainPanel();
        Assert.Equal(new[] { "MainPanel" }, Shown(menu));

        // Opening course panel "0" shows the loading panel and loads Tour01.
        menu.showCousePanel("0");
        Assert.Equal(new[] { "LoadingPanel" }, Shown(menu));
        menu.playFreeSpin();
        menu.collectPrizeClick();
        Host.RunFrames(2);
        Assert.Equal(new[] { "PersistentSettings", "Tour01", "SpinForPrize", "CollectPrize" }, loaded);

        menu.playBonusRound();
        Host.RunFrames(2);
        Assert.Equal("BonusRound", loaded.Last());
        // Loading BonusRound is expected to destroy the menu and to write "Play Bonus" to the log.
        Assert.True(menu == null);
        Assert.Contains("Play Bonus", string.Join("\n", Host.Log));
    }

    [Fact]
    public void TheMenuIsListedOnceAfterFocusComesBack()
    {
        StartMenu();
        // Focus is lost once and regained twice, and the menu must still be listed only once.
        Host.Focus(false);
        Host.Focus(true);
        Host.Focus(true);
        Assert.Single(StartGameController.Instances);
    }

    [Theory]
    [InlineData("vs", 4, PlayerMode.LocalMultiplayer, true)]
    [InlineData("3", 3, PlayerMode.LocalMultiplayer, false)]
    [InlineData("9", 1, PlayerMode.Single, false)]
    [InlineData("x", 1, PlayerMode.Single, false)]
    public void TourPanelArgumentSetsPlayers(string argument, int count, PlayerMode mode, bool race)
    {
        var menu = StartMenu();
        // Starting from "vs" checks that each argument also clears race mode: "3" gives three
        // local players, while "9" and "x" fall back to one player in Single mode.
        menu.showTourPanel("vs");
        menu.showTourPanel(argument);
        Assert.Equal(count, GameSettings.LocalMultiplayerCount);
        Assert.Equal(mode, GameSettings.playerMode);
        Assert.Equal(race, GameSettings.isRace);
        Assert.False(GameSettings.isCampaignMode);
    }

    [Fact]
    public void ComingBackFromACourseReopensItsTour()
    {
        // A non-empty hole list and tour index 2 stand for coming back from a course; the menu
        // clears the list, shows loading and loads Tour03 before PersistentSettings.
        GameSettings.currentHolePrefabs = new List<HoleInfo> { null };
        GameSettings.tourIndex = 2;
        var menu = StartMenu();
        Assert.Equal(new[] { "LoadingPanel" }, Shown(menu));
        Assert.Empty(GameSettings.currentHolePrefabs);
        Assert.Equal(new[] { "Tour03", "PersistentSettings" }, loaded);
    }

    [Fact]
    public void MuteSurvivesARestart()
    {
        var menu = StartMenu();
        Assert.True(menu.muteOffImage.activeSelf);
        // The toggle swaps the mute images, and the setting is expected to persist through
        // Restart.
        menu.toggleBackgroundMusic();
        Assert.True(menu.muteOnImage.activeSelf);
        Assert.False(menu.muteOffImage.activeSelf);

        Restart();
        menu = StartMenu();
        Assert.True(GameSettings.MuteBackgroundMusic);
        Assert.True(menu.muteOnImage.activeSelf);
    }

    [Fact]
    public void PrizeAndSpinButtonsFollowTheirTimes()
    {
        var menu = StartMenu();
        GameSettings.updateTimeCheckStatus(new TimeCheckSuccess());
        // The prize is due in 300 ms and the spin in an hour, so at first both buttons show as
        // unavailable.
        GameSettings.preferences.nextPrizeOn = GameSettings.CurrentDateTime.AddMilliseconds(300);
        GameSettings.preferences.nextSpinOn = GameSettings.CurrentDateTime.AddHours(1);
        Host.RunFrames(1);
        Assert.False(menu.collectPrizeEnabled.activeSelf);
        Assert.True(menu.collectPrizeDisabled.activeSelf);
        Assert.False(menu.spinForPrize.activeSelf);
        Assert.True(menu.removeAdsButton.activeSelf);

        // The 300 ms are waited out in real time, since nextPrizeOn was set from
        // GameSettings.CurrentDateTime rather than from frame time.
        System.Threading.Thread.Sleep(400);
        GameSettings.preferences.nextSpinOn = GameSettings.CurrentDateTime;
        // With showAds set to 1 the remove-ads button is expected to be hidden.
        GameSettings.preferences.showAds = 1;
        Host.RunFrames(1);
        Assert.True(menu.collectPrizeEnabled.activeSelf);
        Assert.False(menu.collectPrizeDisabled.activeSelf);
        Assert.True(menu.spinForPrize.activeSelf);
        Assert.False(menu.removeAdsButton.activeSelf);
    }

    [Fact]
    public void ResetButtonsClearWhatTheyName()
    {
        var menu = StartMenu();
        var saved = GameSettings.preferences;
        saved.helpLevel = 3;
        saved.prizeLevel = 4;
        saved.spinLevel = 2;
        saved.skins = new List<string> { "Gold" };
        saved.Scoring.AddScore(0, 0, 36, 1, 4, 60f);
        saved.Save();

        menu.resetHelpLevel();
        menu.resetCannonSkins();
        menu.showSettingsPanel();
        // After Restart the prize and spin levels are also expected back at 0, and the next prize
        // no later than now.
        menu.resetAchievements();
        Restart();
        var read = GameSettings.preferences;
        Assert.Equal(0, read.helpLevel);
        Assert.DoesNotContain("Gold", read.skins);
        Assert.Equal(0, read.prizeLevel);
        Assert.Equal(0, read.spinLevel);
        Assert.Empty(GameSettings.GetTourCourseScore(0, 0));
        Assert.True(GameSettings.CurrentDateTime >= read.nextPrizeOn);
        // A fresh start shows only the main panel, even though the settings panel was open before
        // Restart.
        Assert.Equal(new[] { "MainPanel" }, Shown(StartMenu()));
    }
}
