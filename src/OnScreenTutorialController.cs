/*
 * Drives the hint objects of the additively loaded OnScreenTutorial scene, reading and advancing
 * the step held by TutorialController. Start picks the hint that matches the current step. Update
 * then either runs the first-lesson chain (power, aim, accuracy, shot) while helpLevel is below 1,
 * or ends the spin and zoom lessons. Each lesson ends by saving a higher helpLevel and unloading
 * this scene, and TutorialController reads that level to choose its next step. Because the scene
 * is loaded again for each lesson, Instance is whichever copy last ran Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

using UnityEngine;

public class OnScreenTutorialController : MonoBehaviour
{
    /// <summary>
    /// The two power hints are swapped once the power meter starts running; instructionSetPower is
    /// hidden only in Start.
    /// </summary>
    public GameObject instructionStartPower;
    public GameObject instructionSetPower;
    public GameObject instructionSetAccuracy;
    /// <summary>
    /// Lesson hints as chosen below: 01 first lesson, 02 aim, 03 accuracy, 04 spin, 05 zoom out, 06
    /// zoom in.
    /// </summary>
    public GameObject instruction01;
    public GameObject instruction02;
    public GameObject instruction03;
    public GameObject instruction04;
    public GameObject instruction05;
    public GameObject instruction06;
    
    public static OnScreenTutorialController Instance
    {
        get; set;
    }

    /// <summary>
    /// Frame time summed during the AddSpin step; it starts at zero on each new load of the scene.
    /// </summary>
    private float timeElasped;
    
    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // All six hints start hidden, so each branch below leaves exactly one of them showing.
        instruction01.SetActive(false);
        instruction02.SetActive(false);
        instruction03.SetActive(false);
        instruction04.SetActive(false);
        instruction05.SetActive(false);
        instruction06.SetActive(false);

        if (TutorialController.Instance != null)
        {
            // The zoom lessons hide the gauge and the change-meat button; the zoom click handlers
            // turn only the gauge back on.
            if (TutorialController.Instance.step == TutorialController.TutorialStep.ZoomIn)
            {
                instruction06.SetActive(true);
                GuageController.Instance.gameObject.SetActive(false);
                UIInputController.Instance.changeMeatButton.SetActive(false);
            }
            else if (TutorialController.Instance.step == TutorialController.TutorialStep.ZoomOut)
            {
                instruction05.SetActive(true);
                GuageController.Instance.gameObject.SetActive(false);
                UIInputController.Instance.changeMeatButton.SetActive(false);
            }
            else if (TutorialController.Instance.step == TutorialController.TutorialStep.AddSpin)
            {
                instruction04.SetActive(true);
            }
            else
            {
                instruction01.SetActive(true);
            }
        }
        else
        {
            instruction01.SetActive(true);
        }
        
        instructionStartPower.SetActive(true);
        instructionSetPower.SetActive(false);
    }

    /// <summary>
    /// Ends the spin lesson after the delay by saving helpLevel 2, which satisfies
    /// TutorialController's ZoomOut check (step AddSpin, helpLevel below 3), and then unloads this
    /// scene.
    /// </summary>
    IEnumerator Pause(int seconds)
    {
        // WaitForSeconds counts scaled time, so multiplying by timeScale makes this roughly that
        // many real seconds: at timeScale 0.5, seconds = 3 waits 1.5 scaled seconds, which is 3
        // real seconds.
        yield return new WaitForSeconds(seconds * Time.timeScale);

        GameSettings.preferences.helpLevel = 2;
        GameSettings.preferences.Save();

        SceneManager.UnloadSceneAsync("OnScreenTutorial");
    }
    
    // Update is called once per frame
    void Update()
    {
        // Nothing happens without a TutorialController, or once the first lesson has reached
        // Complete.
        if (TutorialController.Instance == null || TutorialController.Instance.step == TutorialController.TutorialStep.Complete)
        {
            return;
        }

        if (TutorialController.Instance.step == TutorialController.TutorialStep.AddSpin)
        {
            // The 0.05 s threshold lets at least one frame pass before the pause starts; Pause(3)
            // then waits about three more seconds.
            timeElasped += Time.deltaTime;

            if (timeElasped < 0.05f)
            {
                return;
            }
            
            StartCoroutine(Pause(3));
            // Started once: Update stops here while the pause runs on.
            enabled = false;
            
            return;
        }
        
        // helpLevel below 1 means the first lesson is unfinished. The if-else chain below advances
        // at most one step per frame, in the order SetPower, Aim, AimComplete, Accuracy, Complete.
        if (GameSettings.preferences.helpLevel < 1)
        {
            // power and accuracy indicator handling
            switch (TutorialController.Instance.step)
            {
                case TutorialController.TutorialStep.StartPower:
                    GuageController.Instance.HelpTutorialHand.SetActive(true);
                    break;
                case TutorialController.TutorialStep.SetPower:
                    GuageController.Instance.HelpTutorialHand.SetActive(true);
                    break;
                case TutorialController.TutorialStep.Accuracy:
                    GuageController.Instance.HelpTutorialHand.SetActive(true);
                    break;
                default:
                    GuageController.Instance.HelpTutorialHand.SetActive(false);
                    break;
            }
            
            // While the meter runs, the later branches are skipped; the activeInHierarchy check
            // stops the swap from repeating once instructionSetPower is showing.
            if (CannonPower.Instance.state == PowerControl.MeterState.Running)
            {
                // show what to do to set power
                if (!instructionSetPower.activeInHierarchy)
                {
                    TutorialController.Instance.step = TutorialController.TutorialStep.SetPower;
                    instructionStartPower.SetActive(false);
                    instructionSetPower.SetActive(true);
                }
            }
            else if (GameSettings.ShotPower != null && 
                     TutorialController.Instance.step == TutorialController.TutorialStep.SetPower)
            {
                TutorialPanelController.Instance.Hide();
                GameSettings.isDialogOpen = false;
                
                GuageController.Instance.gameObject.SetActive(false);
                
                instruction01.SetActive(false);
                instruction02.SetActive(true);
                instruction03.SetActive(false);
                instruction04.SetActive(false);
                instruction05.SetActive(false);
                instruction06.SetActive(false);

                TutorialController.Instance.step = TutorialController.TutorialStep.Aim;
            }
            else if (CannonRotationMonitor.Instance.hasMoved() && 
                     TutorialController.Instance.step == TutorialController.TutorialStep.Aim)
            {
                GuageController.Instance.gameObject.SetActive(true);
                
                TutorialController.Instance.step = TutorialController.TutorialStep.AimComplete;
                
                instruction01.SetActive(false);
                instruction02.SetActive(false);
                instruction03.SetActive(false);
                instruction04.SetActive(false);
                instruction05.SetActive(false);
                instruction06.SetActive(false);
            }
            else if (!CannonRotationMonitor.Instance.hasMoved() && 
                     TutorialController.Instance.step == TutorialController.TutorialStep.AimComplete)
            {
                TutorialController.Instance.step = TutorialController.TutorialStep.Accuracy;
                
                instruction01.SetActive(false);
                instruction02.SetActive(false);
                instruction03.SetActive(true);
                instruction04.SetActive(false);
                instruction05.SetActive(false);
                instruction06.SetActive(false);
                
                AccuracyControl.Instance.ShowHelpLabels();
            }
            else if (GameController.Instance.IsShooting() && 
                     TutorialController.Instance.step != TutorialController.TutorialStep.Complete)
            {
                TutorialController.Instance.step = TutorialController.TutorialStep.Complete;
                
                instruction01.SetActive(false);
                instruction02.SetActive(false);
                instruction03.SetActive(false);
                instruction04.SetActive(false);
                instruction05.SetActive(false);
                instruction06.SetActive(false);
                
                AccuracyControl.Instance.HideHelpLabels();

                GameSettings.preferences.helpLevel = 1;
                GameSettings.preferences.Save();

                GuageController.Instance.HelpTutorialHand.SetActive(false);
                SceneManager.UnloadSceneAsync("OnScreenTutorial");
            }
        }
        else if(TutorialController.Instance.step == TutorialController.TutorialStep.ZoomOut &&
                MainCameraController.Instance.Mode == MainCameraController.CameraMode.Explore)
        {
            OnZoomOutClick();
        }
        else if(TutorialController.Instance.step == TutorialController.TutorialStep.ZoomIn &&
                MainCameraController.Instance.Mode == MainCameraController.CameraMode.FollowCannon)
        {
            OnZoomInClick();
        }
    }

    /// <summary>
    /// UI hook that relays the press to UIInputController and does nothing when that is absent.
    /// </summary>
    public void OnPowerButtonClick()
    {
        if (UIInputController.Instance == null)
        {
            return;
        }
        
        UIInputController.Instance.OnPowerButtonClick();
    }

    /// <summary>
    /// Ends the zoom-out lesson; saving helpLevel 3 lets TutorialController move on to ZoomOutDone,
    /// and the gauge hidden in Start is shown again.
    /// </summary>
    public void OnZoomOutClick()
    {
        if (MainCameraController.Instance == null)
        {
            return;
        }

        MainCameraController.Instance.Mode = MainCameraController.CameraMode.Explore;
        
        GameController.Instance.playClick();
        
        GameSettings.preferences.helpLevel = 3;
        GameSettings.preferences.Save();

        SceneManager.UnloadSceneAsync("OnScreenTutorial");
        
        GuageController.Instance.gameObject.SetActive(true);
    }

    /// <summary>
    /// Ends the zoom-in lesson with helpLevel 4; Update also calls this once the camera is back in
    /// FollowCannon.
    /// </summary>
    public void OnZoomInClick()
    {
        if (MainCameraController.Instance == null)
        {
            return;
        }
        
        MainCameraController.Instance.Mode = MainCameraController.CameraMode.FollowCannon;
        
        GameController.Instance.playClick();
        
        GameSettings.preferences.helpLevel = 4;
        GameSettings.preferences.Save();

        SceneManager.UnloadSceneAsync("OnScreenTutorial");

        GuageController.Instance.gameObject.SetActive(true);
    }
}
