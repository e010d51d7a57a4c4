using UnityEngine;

/// <summary>
/// Builds the StartGame (menu) scene as its scene file would: the menu's StartGameController with
/// its panels, buttons and mute images. Shared by the example and the tests.
/// </summary>
public static class StartGameScene
{
    public static void Register()
    {
        Host.RegisterScene("StartGame", () => Build());
    }

    public static StartGameController Build()
    {
        var menu = new GameObject("Menu");
        // Fields are set while the object is inactive, as a scene file does before Awake.
        menu.SetActive(false);
        var controller = menu.AddComponent<StartGameController>();
        controller.mainPanel = Child(menu, "MainPanel");
        controller.localPlayerPanel = Child(menu, "LocalPlayerPanel");
        controller.settingsPanel = Child(menu, "SettingsPanel");
        controller.shopPanel = Child(menu, "ShopPanel");
        controller.tourPanel = Child(menu, "TourPanel");
        controller.creditsPanel = Child(menu, "CreditsPanel");
        controller.loadingPanel = Child(menu, "LoadingPanel");
        controller.collectPrizeEnabled = Child(menu, "CollectPrizeEnabled");
        controller.collectPrizeDisabled = Child(menu, "CollectPrizeDisabled");
        controller.spinForPrize = Child(menu, "SpinForPrize");
        controller.removeAdsButton = Child(menu, "RemoveAdsButton");
        controller.restorePurchases = Child(menu, "RestorePurchases");
        controller.purchaseRestoreSuccess = Child(menu, "PurchaseRestoreSuccess");
        controller.purchaseRestoreError = Child(menu, "PurchaseRestoreError");
        controller.muteOnImage = Child(menu, "MuteOnImage");
        controller.muteOffImage = Child(menu, "MuteOffImage");
        controller.MenuObjects = Child(menu, "MenuObjects");
        controller.closeSpinButton = Child(menu, "CloseSpinButton");
        Child(controller.purchaseRestoreSuccess, "Message").AddComponent<UnityEngine.UI.Text>();
        Child(controller.purchaseRestoreError, "Message").AddComponent<UnityEngine.UI.Text>();
        controller.tutorialHole = TutorialHole();
        menu.SetActive(true);
        return controller;
    }

    // The tutorial's hole prefab, an asset (under an inactive root) that outlives the menu: tee,
    // pin with the "Hole" cup, and the intro camera.
    private static HoleInfo TutorialHole()
    {
        var prefabs = new GameObject("TutorialPrefabs");
        prefabs.SetActive(false);
        Host.MakeAsset(prefabs);
        var hole = Child(prefabs, "TutorialHole");
        var info = hole.AddComponent<HoleInfo>();
        info.par = 3;
        var controller = hole.AddComponent<HoleController>();
        controller.tee = Child(hole, "Tee").transform;
        controller.pin = Child(hole, "Pin").transform;
        controller.pin.localPosition = new Vector3(0f, 0f, 80f);
        var cup = Child(controller.pin.gameObject, "Hole");
        cup.tag = "Hole";
        cup.AddComponent<CapsuleCollider>();
        var intro = Child(hole, "IntroCamera");
        intro.transform.localPosition = new Vector3(0f, 30f, 40f);
        intro.AddComponent<Camera>();
        intro.AddComponent<StartHoleCamera>();
        return info;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }
}
