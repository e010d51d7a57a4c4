/*
 * Drives the start menu. On Start it may seed scores and clears the current hole list. It then
 * either reloads the current tour's course scene or shows the main panel, syncs the mute icons,
 * and adds the persistent settings scene if it is absent. Each show method first hides all panels
 * through resetPanels, so only the requested one stays visible. LateUpdate refreshes the spin, ads
 * and prize buttons every frame from GameSettings. Reset methods rewrite GameSettings.preferences
 * and save them, and play methods set mode flags before loading their scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartGameController : QUARENEXBaseMonoBehaviour<StartGameController>
{
    public GameObject mainPanel;
    public GameObject localPlayerPanel;
    public GameObject settingsPanel;
    public GameObject shopPanel;
    public GameObject tourPanel;
    public GameObject creditsPanel;
    public GameObject loadingPanel;
    public GameObject collectPrizeEnabled;
    public GameObject collectPrizeDisabled;
    public GameObject spinForPrize;
    public GameObject removeAdsButton;
    public GameObject restorePurchases;
    public GameObject purchaseRestoreSuccess;
    public GameObject purchaseRestoreError;
    public GameObject muteOnImage;
    public GameObject muteOffImage;
    public GameObject MenuObjects;
    public GameObject closeSpinButton;
    /// <summary>
    /// When this is set and TempScores is non-empty, Start replaces the saved scoring with those
    /// entries.
    /// </summary>
    public bool GenerateTempScores = false;
    public List<tourCourseScores> TempScores = new List<tourCourseScores>();
    public HoleInfo tutorialHole;

    // Use this for initialization
    void Start()
    {
        if (GenerateTempScores && TempScores != null && TempScores.Count > 0)
        {
            GameSettings.preferences.ResetScoring();
            // Groups entries by tour and course, so tour 1 course 3 gets the key T01-C03. It keeps
            // the lowest score in each group, so several entries for one course collapse to one.
            TempScores.GroupBy(x => string.Format("T{0}-C{1}", x.tourIndex.ToString("00"), x.courseIndex.ToString("00"))).Select(x => x.OrderBy(y => y.score).FirstOrDefault()).ToList().ForEach(score =>
            {
                // Spreads the course total evenly over 9 holes, rounded down. For example, par 36
                // with score 4 gives 40, and 40 / 9 floors to 4 per hole.
                var rawScore = score.coursePar + score.score;
                int idealScore = int.Parse(Mathf.Floor(float.Parse(rawScore.ToString()) / 9).ToString());

                for (var hole = 0; hole < 9; hole++)
                {
                    // Each of holes 1 to 9 gets the same per-hole score and the entry's average
                    // time.
                    GameSettings.preferences.Scoring.AddScore(score.tourIndex, score.courseIndex, score.coursePar, hole + 1, idealScore, score.averageTime);
                }
            });
            GameSettings.preferences.Save();
        }

        if (!restorePurchases.IsNullOrEmpty())
        {
            restorePurchases.SetActive(false);
        }
  
        

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.orientation = ScreenOrientation.AutoRotation;

        // Read before the list is replaced below. A non-empty list is what lets Start reload the
        // current tour's course scene instead of showing the main panel.
        var dirtyCurrentHoleList = (GameSettings.currentHolePrefabs.Count > 0);

        GameSettings.currentHolePrefabs.ForEach(x => x = null);
        GameSettings.currentHolePrefabs = new List<HoleInfo>();

        Resources.UnloadUnusedAssets();

        // Both branches reload the current tour when the hole list was non-empty outside tutorial
        // mode. A return from the tutorial always shows the main panel.
        if (GameSettings.isCampaignMode && dirtyCurrentHoleList && !GameSettings.isTutorialMode)
        {
            showCousePanel(GameSettings.tourIndex.ToString());
        }
        else if (!GameSettings.isCampaignMode && dirtyCurrentHoleList && !GameSettings.isTutorialMode)
        {
            showCousePanel(GameSettings.tourIndex.ToString()); 
        }
        else
        {
            showMainPanel();
        }

        // Cleared only after the branch above has read it, so a tutorial run affects just this one
        // return to the menu.
        GameSettings.isTutorialMode = false;

        if (GameSettings.MuteBackgroundMusic)
        {
            muteOnImage.SetActive(true);
            muteOffImage.SetActive(false);
        }
        else
        {
            muteOnImage.SetActive(false);
            muteOffImage.SetActive(true);
        }


        if (SettingsController.Instance == null)
        {
            // Added beside the menu scene only when SettingsController.Instance is not set, so it
            // is not loaded twice.
            SceneManager.LoadScene("PersistentSettings", LoadSceneMode.Additive);
        }
        
    }
    public void toggleBackgroundMusic()
    {
        GameSettings.MuteBackgroundMusic = !GameSettings.MuteBackgroundMusic;

        if (GameSettings.MuteBackgroundMusic)
        {
            muteOnImage.SetActive(true);
            muteOffImage.SetActive(false);
        }
        else
        {
            muteOnImage.SetActive(false);
            muteOffImage.SetActive(true);
        }
    }

    void LateUpdate()
    {
        // Runs every frame, so the buttons follow GameSettings whenever its values change. The
        // remove-ads button shows only while preferences.showAds is 0.
        spinForPrize.SetActive(GameSettings.checkNextSpinReady);
        removeAdsButton.SetActive(GameSettings.preferences.showAds == 0);

        if (GameSettings.checkNextPrizeReady)
        {
            collectPrizeEnabled.SetActive(true);
            collectPrizeDisabled.SetActive(false);
        }
        else
        {
            collectPrizeEnabled.SetActive(false);
            collectPrizeDisabled.SetActive(true);
        }

    }

    /// <summary>
    /// Hides every panel and both restore dialogs and marks no dialog as open. Each show method
    /// calls this first, so only its own panel ends up active.
    /// </summary>
    private void resetPanels()
    {
        GameSettings.isDialogOpen = false;
        mainPanel.SetActive(false);
        localPlayerPanel.SetActive(false);
        settingsPanel.SetActive(false);
        shopPanel.SetActive(false);
        tourPanel.SetActive(false);
        creditsPanel.SetActive(false);
        loadingPanel.SetActive(false);
        purchaseRestoreSuccess.SetActive(false);
        purchaseRestoreError.SetActive(false);
    }

    public void ClosePurchaseRestoreSuccess()
    {
        purchaseRestoreSuccess.SetActive(false);
    }

    public void ClosePurchaseRestoreError()
    {
        purchaseRestoreError.SetActive(false);
    }

    public void ShowPurchaseRestoreSuccess(string message = "In App Purchases have been successfully restored!")
    {

        purchaseRestoreSuccess.SetActive(true);
        // Only the first Text found under the dialog receives the message.
        var messageControl = purchaseRestoreSuccess.getAllChildComponents<Text>().FirstOrDefault();

        if (!messageControl.IsNullOrEmpty())
        {
            messageControl.text = message;
        }
    }

    public void ShowPurchaseRestoreError(string message = "In App Purchases attempt to restore has failed. Please try again.")
    {
        purchaseRestoreError.SetActive(true);
        var messageControl = purchaseRestoreError.getAllChildComponents<Text>().FirstOrDefault();

        if (!messageControl.IsNullOrEmpty())
        {
            messageControl.text = message;
        }
    }

    public void showMainPanel()
    {
        resetPanels();
        mainPanel.SetActive(true);
    }

    public void showCreditsPanel()
    {
        resetPanels();
        creditsPanel.SetActive(true);
    }

    public void showSettingsPanel()
    {
        resetPanels();
        settingsPanel.SetActive(true);
    }

    public void showShopPanel()
    {
        resetPanels();
        shopPanel.SetActive(true);
    }

    public void showLocalPlayerPanel()
    {
        resetPanels();
        localPlayerPanel.SetActive(true);
    }

    public void resetHelpLevel()
    {
        GameSettings.preferences.helpLevel = 0;
        GameSettings.preferences.Save();
    }

    public void resetPrizeLevel()
    {
        GameSettings.preferences.nextPrizeOn = GameSettings.CurrentDateTime;
        GameSettings.preferences.prizeLevel = 0;
        GameSettings.preferences.Save();
    }

    public void resetAchievements()
    {
        GameSettings.preferences.achievementsUnlocked = new Achievements();
        GameSettings.preferences.bulletInventory = new BulletInventoryCollection(); 
        GameSettings.preferences.nextPrizeOn = GameSettings.CurrentDateTime;
        GameSettings.preferences.prizeLevel = 0;
        GameSettings.preferences.nextSpinOn = GameSettings.CurrentDateTime;
        GameSettings.preferences.spinLevel = 0;
        GameSettings.preferences.Scoring.Reset();
        GameSettings.preferences.Save();

        showMainPanel();
    }

    public void resetCannonSkins()
    {
        GameSettings.preferences.skins = new List<string>();
        GameSettings.preferences.Save();
    }

    public void showTourPanel(string argument)
    {
        GameSettings.isCourseComplete = false;
        GameSettings.isCampaignMode = false;
        GameSettings.playerMode = PlayerMode.Single;
        GameSettings.isRace = false;

        resetPanels();
        tourPanel.SetActive(true);

        // The argument picks the player mode. "vs..." gives a four-player race, and "2" to "4"
        // give that many local players. Any other number or text falls back to one player in
        // single mode. An empty argument leaves LocalMultiplayerCount as it was.
        if (argument.StartsWith("vs"))
        {
            GameSettings.LocalMultiplayerCount = 4;
            GameSettings.playerMode = PlayerMode.LocalMultiplayer;
            GameSettings.isRace = true;
        }
        else if (!string.IsNullOrEmpty(argument) || argument == "-1")
        {
            var amount = 1;
            if (Int32.TryParse(argument, out amount))
            {
                if (amount > 1 && amount < 5)
                {
                    GameSettings.LocalMultiplayerCount = amount;
                    GameSettings.playerMode = PlayerMode.LocalMultiplayer;
                }
                else
                {
                    GameSettings.LocalMultiplayerCount = 1;
                }
            }
            else
            {
                GameSettings.LocalMultiplayerCount = 1;
            }
        }
        var tourCarousel = tourPanel.GetComponentInChildren<SelectTour>();
        if (tourCarousel != null)
        {
            tourCarousel.setTourPosition();
        }
    }

    /// <summary>
    /// Unlike showTourPanel, this keeps the player mode, race flag and player count, so the current
    /// setup carries over.
    /// </summary>
    public void backToTourPanel()
    {
        GameSettings.isCourseComplete = false;
        GameSettings.isCampaignMode = false;

        resetPanels();
        tourPanel.SetActive(true);
        var tourCarousel = tourPanel.GetComponentInChildren<SelectTour>();
        if (tourCarousel != null)
        {
            tourCarousel.setTourPosition();
        }
    }

    public void showCousePanel(string argument)
    {
        // Text that is not a number falls back to tour 0. Tour n loads scene Tour{n+1}, so "2"
        // loads Tour03 and an empty argument loads Tour01.
        var tour = 0;
        if (!string.IsNullOrEmpty(argument) && !Int32.TryParse(argument, out tour))
        {
            tour = 0;
        }

        resetPanels();
        loadingPanel.SetActive(true);
        StartCoroutine(loadScene(string.Format("Tour{0}", (tour + 1).ToString("00")), LoadSceneMode.Additive));
    }

    IEnumerator loadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Additive)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, mode);

        yield return async;

        Debug.Log("Loading complete");
    }

    public void playFreeSpin()
    {
        SceneManager.LoadScene("SpinForPrize", LoadSceneMode.Additive);
    }

    public void playBonusRound()
    {
        Analytics.CustomEvent("Play Bonus");
        // Single mode replaces every loaded scene, unlike the spin and prize scenes, which are
        // added over the menu.
        SceneManager.LoadScene("BonusRound", LoadSceneMode.Single);
    }

    public void collectPrizeClick()
    {
        Analytics.CustomEvent("Collect Prize");
        SceneManager.LoadScene("CollectPrize", LoadSceneMode.Additive);
    }

    public void playTutorial()
    {
        // Without an assigned tutorial hole nothing happens, not even the analytics event.
        if (tutorialHole == null)
        {
            return;
        }
        Analytics.CustomEvent("Play Tutorial");

        // RESET HELP
        GameSettings.preferences.helpLevel = 0;
        GameSettings.preferences.Save();

        loadingPanel.SetActive(true);
        // Sets up a one-hole course holding just the tutorial hole. The tutorial flag set here is
        // what Start reads on the return, so that it shows the main panel.
        GameSettings.currentHolePrefabs = new List<HoleInfo>() { tutorialHole };
        GameSettings.currentHoleNumber = 1;
        GameSettings.courseIndex = 0;
        GameSettings.isCampaignMode = false;
        GameSettings.isTutorialMode = true;
        SceneManager.LoadScene("Course", LoadSceneMode.Single);
        // LoadScene finishes on the next frame, so this call runs while the menu scene is still
        // loaded.
        GameSettings.StartCourse(false);
    }

    /// <summary>
    /// Runs when the menu is torn down, for example by a Single-mode scene load.
    /// </summary>
    void OnDestroy()
    {
        // Perform garbage collection to reduce memory footprint
        System.GC.Collect();

        // Unload unused assets 
        Resources.UnloadUnusedAssets();
    }
}
