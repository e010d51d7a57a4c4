/*
 * Runs the prize-collection screen. On Start it hides the game or menu beneath it and shows either
 * a wrapped present or a locked state with a countdown to the next prize. Update drives a step
 * machine held in unwrapStep: a tap or a Space release forces a server time check through
 * PingServerTimeCheck, waits for it to finish, then calls UnwrapPresent once. UnwrapPresent picks
 * a random skin, saves it in the preferences and schedules the next prize. chooseSkinAndContinue
 * and CloseScene restore what was hidden, clear GameSettings.isDialogOpen and leave the scene,
 * while a failed time check switches the screen to an error display on any frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

public class CollectPrizeController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static CollectPrizeController Instance { get; set; }
    public CannonSkinPreview previewCannon;
    public GameObject present;
    public Text titleText;
    public Text Caption;
    public Text nextPrizeIn;
    public GameObject okButton;
    public GameObject closeButton;
    public Text InstructionText;
    public GameObject lockedImage;
    public Text errorText;
    public GameObject burst;
    /// <summary>
    /// Step machine read by Update: 0 waits for input, 1 requests a time check, 2 waits for its
    /// reply, 3 unwraps, and 4 matches no branch, so the sequence runs once.
    /// </summary>
    int unwrapStep = 0;
    /// <summary>
    /// Skins that can be won; the first entry of the source list is left out, so index i here
    /// matches index i + 1 there.
    /// </summary>
    List<CannonSkinData> barrelMaterials;
    /// <summary>
    /// Index into barrelMaterials of the unwrapped skin.
    /// </summary>
    int selectIndex;
    /// <summary>
    /// Seconds the unwrapped cannon has been visible; UnwrapPresent resets it and Update uses it to
    /// start spinning the cannon after one second.
    /// </summary>
    float previewElaspedTime = 0;

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        if (SettingsController.Instance != null) {
            // Skip(1) drops the first skin of the source list; when a GameController also exists,
            // its list below replaces this one.
            barrelMaterials = SettingsController.Instance.barrelMaterials.Skip(1).ToList();
        }
        if (StartGameController.Instance != null) {
            StartGameController.Instance.MenuObjects.SetActive(false);
        }

        if (GameController.Instance != null) {
            barrelMaterials = GameController.Instance.barrelMaterials.Skip(1).ToList();
            // Hides the game camera, player cannon and controls; both exit methods turn them back
            // on.
            MainCameraController.Instance.DisableCamera(true);
            GameController.Instance.GetCannonPlayerState().gameObject.SetActive(false);
            GameController.Instance.ControlsContainer.transform.parent.gameObject.SetActive(false);
        }
        // Cleared again by chooseSkinAndContinue and CloseScene.
        GameSettings.isDialogOpen = true;
        previewCannon.gameObject.SetActive(false);
        present.SetActive(true);
        titleText.text = string.Empty;
        nextPrizeIn.text = string.Empty;
        okButton.SetActive(false);
        lockedImage.SetActive(false);
        InstructionText.gameObject.SetActive(true);
        errorText.gameObject.SetActive(false);
        // Not ready: show the locked image and the OK button instead of the unwrap instruction;
        // the locked image also makes isUnwrappingCompleted true, which blocks unwrapping.
        if (!GameSettings.checkNextPrizeReady) {
            lockedImage.SetActive(true);
            InstructionText.gameObject.SetActive(false);
            okButton.SetActive(true);
            nextPrizeIn.gameObject.SetActive(true);
            Caption.text = "Waiting... ";

            var diff = GameSettings.preferences.nextPrizeOn.Subtract(GameSettings.CurrentDateTime);
            // Hours are floored from the total, while Minutes is only the minute part, so 2 h 5
            // min gives hours 2 and minutes 5.
            var hours = Math.Floor(diff.TotalHours);
            var minutes = diff.Minutes;
            string nextPrizeText = string.Empty;
            if (hours > 0)
            {
                nextPrizeText = string.Format("{0} hr{1}", hours, hours > 1 ? "s" : string.Empty);
            }
            if (minutes > 0)
            {
                // The minute part always starts with a comma; with 0 hours and 45 minutes the text
                // is ", 45 mins" before trimming.
                nextPrizeText += string.Format(", {0} min{1}", minutes.ToString("00"), minutes > 1 ? "s" : string.Empty); 
            }
            // Strips the leading comma and space left when no hours were written, so ", 45 mins"
            // becomes "45 mins" and "2 hrs, 05 mins" is unchanged; if neither part is positive the
            // text stays empty.
            nextPrizeText = nextPrizeText.TrimStart(", ".ToCharArray());
            titleText.text = string.Format("Next prize in:\n{0}", nextPrizeText);
            // A failed server time check replaces the countdown with a message chosen by error
            // type; Update applies the same display for as long as the failure lasts.
            if (!GameSettings.timeCheckStatus.Status) {
                titleText.text = string.Empty;
                nextPrizeIn.text = "Next prize in:\nNot Available";
                errorText.gameObject.SetActive(true);
                switch(GameSettings.timeCheckStatus.ErrorType) {
                    case ErrorType.NoConnection:
                        errorText.text = "Unable to connect to the server, please check for internet connection.";
                        break;
                    case ErrorType.InvalidConversion:
                        errorText.text = "Unable to verify the date and time of the remote device.";
                        break;
                    case ErrorType.DateTimeOutOfSync:
                        errorText.text = "The current date and time of this device is out of sync with the remote server. Please review the date, time and regional settings of this device to continue.";
                        break;
                    default:
                        errorText.text = "Unknown error occurred, please check for internet connection.";
                        break;
                }
                Caption.text = "Opps! Error encountered";
            }
        } else {
            // Ready: spin the present about its y axis, adding a RotateObject only if it has none.
            RotateObject rotateObject = present.GetComponent<RotateObject>();
            if (rotateObject == null)
            {
                RotateObject spinner = present.AddComponent<RotateObject>();
                spinner.rotateOn = RotateAxis.y;
                spinner.Speed = 10; 
            }
        }
    }

    /// <summary>
    /// True once an outcome is shown, either the unwrapped cannon or the locked image; this stops
    /// further input in Update and makes UnwrapPresent return early.
    /// </summary>
    bool isUnwrappingCompleted() {
        if (previewCannon.gameObject.activeInHierarchy || lockedImage.activeInHierarchy) {
            return true;
        }
        return false;
    }

    void UnwrapPresent()
    {
        if (isUnwrappingCompleted()) {
            return;
        }
        Analytics.CustomEvent("Collect Prize");
        var ids = new List<int>();
        for (int i = 0; i < barrelMaterials.Count; i++) {
            ids.Add(i);
        }
        // Orders the indices by fresh random GUIDs and takes the first, which gives a random skin
        // index.
        var id = ids.OrderBy(x => Guid.NewGuid()).FirstOrDefault();
        Caption.text = "Skin unlocked!";
        var skin = barrelMaterials[id];
        selectIndex = id;
        previewCannon.CannonBarrelMaterial = skin.CannonBarrelMaterial;
        previewCannon.CannonWheelMaterial = skin.CannonWheelMaterial;
        previewCannon.UpdateCannonMaterial();
        previewCannon.gameObject.SetActive(true);
        // The burst effect is placed on the PrizeScene layer and destroyed after three seconds.
        GameObject burstEffect = GameObject.Instantiate(burst, present.transform.position, Quaternion.Euler(0, 0, 0));
        burstEffect.layer = LayerMask.NameToLayer("PrizeScene");
        Destroy(burstEffect, 3.0f);
        present.SetActive(false);
        previewCannon.isSelected = true;

        // Falls back to the barrel material's name when the skin has no title.
        titleText.text = string.IsNullOrEmpty(skin.title) ? skin.CannonBarrelMaterial.name : skin.title;
        okButton.SetActive(true);
        InstructionText.gameObject.SetActive(false);
        var skins = GameSettings.preferences.skins;
        // Adding and then taking Distinct keeps the owned-skin list free of duplicates when a skin
        // is won again.
        skins.Add(skin.IAPId);
        GameSettings.preferences.skins = skins.Distinct().ToList();
        // Only the timed prize advances prizeLevel and sets the next prize time; a prize flagged
        // by GameSettings.winPrize leaves the schedule unchanged.
        if (!GameSettings.winPrize) {
            GameSettings.preferences.prizeLevel++;
            var time = string.Empty;
            // The wait depends on the incremented level: 1 gives 30 min, 2 gives 1 hr, 3 gives 2
            // hrs, 4 to 6 give 4 hrs, and 7 or more give 12 hrs.
            if (GameSettings.preferences.prizeLevel < 2) {
                GameSettings.preferences.nextPrizeOn = GameSettings.CurrentDateTime.AddMinutes(30);
                time = "30 mins";

            } else if (GameSettings.preferences.prizeLevel < 3) {
                GameSettings.preferences.nextPrizeOn = GameSettings.CurrentDateTime.AddMinutes(60);
                time = "1 hr";
            } else if (GameSettings.preferences.prizeLevel < 4) {
                GameSettings.preferences.nextPrizeOn = GameSettings.CurrentDateTime.AddHours(2);
                time = "2 hrs";
            } else if (GameSettings.preferences.prizeLevel < 7) {
                GameSettings.preferences.nextPrizeOn = GameSettings.CurrentDateTime.AddHours(4);
                time = "4 hrs";
            }
            else
            {
                GameSettings.preferences.nextPrizeOn = GameSettings.CurrentDateTime.AddHours(12);
                time = "12 hrs";
            }
            nextPrizeIn.text = string.Format("Next prize in:\n{0}", time);
        }
        // Saves the new skin and the schedule together, then restarts the preview timer so the
        // spinning starts one second after the reveal.
        GameSettings.preferences.Save();
        previewElaspedTime = 0;
    }

    void Update()
    {
        // Input is read only before any step has started and while no outcome is shown; Space
        // returns at once, while touches need a tap count above zero on some finger.
        if (!isUnwrappingCompleted() && unwrapStep == 0) {
            if (Input.GetKeyUp(KeyCode.Space)) {
                unwrapStep = 1;
                return;
            } else if (Input.touches.Length > 0) {
                var tapCount = ((from touch in Input.touches.ToList() select touch.tapCount).Max());
                if (tapCount > 0) {
                    unwrapStep = 1;
                }
            }
        }

        // Without a time-check service the step machine is held at 0, so the Instance calls below
        // run only when it exists.
        if (PingServerTimeCheck.Instance == null) {
            unwrapStep = 0;
        }

        // One step per frame: force a fresh check, poll until the request completes, then unwrap.
        if (unwrapStep == 1) {
            
            PingServerTimeCheck.Instance.forceNextCheck();
            unwrapStep = 2;
        }
        else if (unwrapStep == 2) {
            var completeRequest = PingServerTimeCheck.Instance != null ? PingServerTimeCheck.Instance.remoteRequestCompleted() : false;
            if (completeRequest) {
                unwrapStep = 3;
            }
        } else if (unwrapStep == 3) {
            // The step moves to 4 before the call so unwrapping happens once; UnwrapPresent still
            // returns early if the locked image appeared in the meantime.
            unwrapStep = 4;
            UnwrapPresent();
        }

        // Runs every frame while the time check reports failure: it stops the present spinning,
        // shows the locked image (which blocks unwrapping) and sets the message for the error
        // type.
        if (!GameSettings.timeCheckStatus.Status) {
            RotateObject rotateObject = present.GetComponent<RotateObject>();
            if (rotateObject != null)
            {
                this.DestroyCompletely(rotateObject);
            }
            lockedImage.SetActive(true);
            InstructionText.gameObject.SetActive(false);
            nextPrizeIn.gameObject.SetActive(true);
            Caption.text = "Opps! Error encountered";
            titleText.text = string.Empty;
            nextPrizeIn.text = "Next prize in:\nNot Available";
            errorText.gameObject.SetActive(true);
            switch (GameSettings.timeCheckStatus.ErrorType)
            {
                case ErrorType.NoConnection:
                    errorText.text = "Unable to connect to the server, please check for internet connection.";
                    break;
                case ErrorType.InvalidConversion:
                    errorText.text = "Unable to verify the date and time of the remote device.";
                    break;
                case ErrorType.DateTimeOutOfSync:
                    errorText.text = "The current date and time of this device is out of sync with the remote server. Please review the date, time and regional settings of this device to continue.";
                    break;
                default:
                    errorText.text = "Unknown error occurred, please check for internet connection.";
                    break;
            }
        }

        if (previewCannon.gameObject.activeInHierarchy) {
            previewElaspedTime += Time.deltaTime;
            // After one second on display the preview cannon gets a y-axis spinner, added only
            // once.
            if (previewElaspedTime > 1.0f) {
                var rotateObject = previewCannon.Cannon.GetComponent<RotateObject>();
                if (rotateObject == null) {
                    var spinner = previewCannon.Cannon.AddComponent<RotateObject>();
                    spinner.rotateOn = RotateAxis.y;
                    spinner.Speed = 10; 
                }
            }
        }
    }

    /// <summary>
    /// Leaves the screen, first making the unwrapped skin current if the preview is showing;
    /// otherwise it behaves like CloseScene.
    /// </summary>
    public void chooseSkinAndContinue() {
        GameSettings.isDialogOpen = false;

        if (previewCannon.gameObject.activeInHierarchy) {
            // Adds one to map back to the full skin list, whose first entry barrelMaterials
            // skipped, so id 0 becomes SkinIndex 1.
            GameSettings.SkinIndex = selectIndex + 1;
            GameSettings.CannonBarrelMaterial = previewCannon.CannonBarrelMaterial;
            GameSettings.CannonWheelMaterial = previewCannon.CannonWheelMaterial;
        }

        if (GameController.Instance != null) {
            GameController.Instance.ControlsContainer.transform.parent.gameObject.SetActive(true);
            MainCameraController.Instance.EnableCamera();
            GameController.Instance.GetCannonPlayerState().gameObject.SetActive(true);
            // Applies and reports the skin only when one was unwrapped this visit.
            if (previewCannon.gameObject.activeInHierarchy) {
                var cannonMaterialController = GameController.Instance.GetCannonPlayerState().GetComponent<CannonMaterialController>();
                if (cannonMaterialController != null) {
                    cannonMaterialController.SetMaterial(previewCannon.CannonBarrelMaterial, previewCannon.CannonWheelMaterial);
                }
                string eventName = "Skin Selection";
                Dictionary<string, object> eventData = new Dictionary<string, object>()
                {
                    { "Material", previewCannon.CannonBarrelMaterial.name },
                };
                Analytics.CustomEvent(eventName, eventData);
            }
            // Hands control back to the game once its controls, camera and cannon are active
            // again.
            GameController.Instance.OnSceneChangeContinue();

            UIInputController.Instance.gameObject.SetActive(true);
        }

        if (StartGameController.Instance != null)
        {
            StartGameController.Instance.MenuObjects.SetActive(true);
        }
        // After a won prize the StartGame scene is loaded in place of everything else; otherwise
        // only the CollectPrize scene is unloaded, and the scene beneath it keeps running.
        if (GameSettings.winPrize)
        {
            GameSettings.winPrize = false;
            GameSettings.isDialogOpen = false;
            SceneManager.LoadScene("StartGame", LoadSceneMode.Single);
        }
        else {
            SceneManager.UnloadSceneAsync("CollectPrize"); 
        }
    }

    /// <summary>
    /// Same exit as chooseSkinAndContinue, without applying or reporting a skin.
    /// </summary>
    public void CloseScene() {
        GameSettings.isDialogOpen = false;

        if (GameController.Instance != null) {
            GameController.Instance.ControlsContainer.transform.parent.gameObject.SetActive(true);
            MainCameraController.Instance.EnableCamera();
            GameController.Instance.GetCannonPlayerState().gameObject.SetActive(true);
        }

        if (StartGameController.Instance != null)
        {
            StartGameController.Instance.MenuObjects.SetActive(true);
        }
        if (GameSettings.winPrize)
        {
            GameSettings.winPrize = false;
            GameSettings.isDialogOpen = false;
            SceneManager.LoadScene("StartGame", LoadSceneMode.Single);
        }
        else {
            SceneManager.UnloadSceneAsync("CollectPrize"); 
        }
    }
}
