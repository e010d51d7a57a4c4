/*
 * Tracks the player's tutorial step and loads the OnScreenTutorial scene additively at each
 * trigger point. Start resumes the step from the saved helpLevel. Update watches the shot bullet
 * and the camera mode to move through AddSpin, ZoomOut, ZoomOutDone and ZoomIn, while the loaded
 * scene writes helpLevel back. RunNextTutorialCheck starts the first lesson when step is None.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class TutorialController: QUARENEXBaseMonoBehaviour<TutorialController>
{
    public enum TutorialStep { 
        None, 
        StartPower,
        SetPower,
        Aim,
        AimComplete,
        Accuracy,
        Complete,
        AddSpin,
        ZoomOut,
        ZoomOutDone,
        ZoomIn,
        ZoomInDone,
        Done = ZoomInDone,
    };

    public TutorialStep step;
    private float timeElasped;

    void Start()
    {
        // helpLevel 5 or more gives ZoomInDone, 4 gives ZoomIn, 3 ZoomOut, 2 AddSpin and 1
        // Complete; 0 or below leaves step as it was, None by default.
        if (GameSettings.preferences.helpLevel > 4)
        {
            step = TutorialStep.ZoomInDone;
        }
        else if (GameSettings.preferences.helpLevel > 3)
        {
            step = TutorialStep.ZoomIn;
        }
        else if (GameSettings.preferences.helpLevel > 2)
        {
            step = TutorialStep.ZoomOut;
        }
        else if (GameSettings.preferences.helpLevel > 1)
        {
            step = TutorialStep.AddSpin;
        }
        else if (GameSettings.preferences.helpLevel > 0)
        {
            step = TutorialStep.Complete;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (GameSettings.preferences.helpLevel > 4)
        {
            return;
        }

        // An enum's GetHashCode gives its underlying int value here, so this tests whether step
        // comes before AddSpin in declaration order.
        if (GameController.Instance.GetCurrentShotBullet() != null &&
            step.GetHashCode() < TutorialStep.AddSpin.GetHashCode())
        {
            // monitor distance from apex
            var bulletTransform = GameController.Instance.GetCurrentShotBullet().GetBulletTransform();

            var distance = Vector3.Distance(bulletTransform.position, GameSettings.EstimatedShotHighPoint);
        
            // The spin lesson starts when the bullet comes within 25 units of the estimated apex.
            if (distance < 25)
            {
                step = TutorialStep.AddSpin;
                SceneManager.LoadScene("OnScreenTutorial", LoadSceneMode.Additive );
            }
        }
        else if (GameController.Instance.GetCurrentShotBullet() == null &&
                 step.GetHashCode() == (TutorialStep.ZoomOut.GetHashCode()-1) &&
                 GameSettings.preferences.helpLevel < 3 &&
                 !GameController.Instance.IsHoleCameraActive() &&
                 MainCameraController.Instance.isCameraEnabled() &&
                 MainCameraController.Instance.Mode == MainCameraController.CameraMode.FollowCannon)
        {
            step = TutorialStep.ZoomOut;
            MainCameraController.Instance.showZoomImage();
            SceneManager.LoadScene("OnScreenTutorial", LoadSceneMode.Additive);
        } 
        else if (GameController.Instance.GetCurrentShotBullet() == null &&
                 step.GetHashCode() == (TutorialStep.ZoomOutDone.GetHashCode()-1) && 
                 GameSettings.preferences.helpLevel == 3 &&
                 !GameController.Instance.IsHoleCameraActive() &&
                 MainCameraController.Instance.Mode == MainCameraController.CameraMode.Explore)
        {
            timeElasped = 0;
            step = TutorialStep.ZoomOutDone;
        } 
        else if (GameController.Instance.GetCurrentShotBullet() == null &&
                 step.GetHashCode() == (TutorialStep.ZoomIn.GetHashCode()-1) && 
                 GameSettings.preferences.helpLevel == 3 &&
                 !GameController.Instance.IsHoleCameraActive() &&
                 MainCameraController.Instance.Mode == MainCameraController.CameraMode.Explore)
        {
            timeElasped += Time.deltaTime;
        
            if (timeElasped > 3)
            {
                MainCameraController.Instance.showZoomImage();
                step = TutorialStep.ZoomIn;
                SceneManager.LoadScene("OnScreenTutorial", LoadSceneMode.Additive);
            }
        }
        
        // This runs every frame but acts only while step is None.
        RunNextTutorialCheck();
    }

    private void RunNextTutorialCheck()
    {
        if (step != TutorialStep.None)
        {
            return;
        }
        
        // The first lesson waits until a hole exists and the hole camera is off.
        if (GameController.Instance.GetHole() == null ||
            GameController.Instance.IsHoleCameraActive())
        {
            return;
        }
        
        // tutorial start
        step = TutorialStep.SetPower;
        
        // show message about setting power
        GameSettings.isDialogOpen = true;
        TutorialPanelController.Instance.Show();
        SceneManager.LoadScene("OnScreenTutorial", LoadSceneMode.Additive);
    }
}
