using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The Course scene's controls: the power button (power meter, accuracy meter, fire), the button
/// that opens the bullet picker, the hole intro's touch-to-continue prompt and the capture
/// countdown that birds and foxes fill in.
/// </summary>
public class UIInputController : QUARENEXBaseMonoBehaviour<UIInputController>
{
    public Slider CaptureSlider;
    public Text CaptureTimer;
    public GameObject changeMeatButton;
    public GameObject touchToContinueText;

    /// <summary>
    /// First press starts the power meter, the second locks GameSettings.ShotPower and starts the
    /// accuracy meter, the third fires the current player's cannon. The accuracy meter's middle
    /// (0.5) fires straight; its ends give accuracy -1 and 1.
    /// </summary>
    public void OnPowerButtonClick()
    {
        var game = GameController.Instance;
        var power = CannonPower.Instance;
        var accuracy = AccuracyControl.Instance != null ? AccuracyControl.Instance.powerControl : null;
        var player = game != null ? game.GetCannonPlayerState() : null;
        // A player who has holed out (in a race, while the others still play) fires no more.
        if (player == null || power == null || accuracy == null || game.IsShooting() || player.isHoleComplete)
        {
            return;
        }

        var bullet = game.bulletPrefabs[game.CurrentBullet - 1];
        if (power.state == PowerControl.MeterState.Running)
        {
            power.Stop();
            GameSettings.ShotPower = power.PowerRating;
            accuracy.Run(bullet.AccuracyMeterSpeedMultiplier);
        }
        else if (accuracy.state == PowerControl.MeterState.Running)
        {
            accuracy.Stop();
            var cannon = player.GetCannonFireController();
            cannon.Fire(GameSettings.ShotPower.Value, (accuracy.PowerRating - 0.5f) * 2f, 0f, 0f, cannon.waitForFire, game.CurrentBullet);
        }
        else
        {
            power.Run(bullet.PowerMeterSpeedMultiplier);
            GameSettings.ShotPower = null;
            GameSettings.MeterShotPower = power.PowerRating;
            // The music fades out, with the shot's own loop, until the shot fades it back in.
            var music = GameMusicController.Instance;
            if (music != null)
            {
                music.FadeOut();
            }
        }
    }

    /// <summary>
    /// Opens the bullet picker over the course; SelectBulletScene (or RewardAdEarnBullet) shows
    /// this button and the gauge again when it closes.
    /// </summary>
    public void OnChangeMeatButtonClick()
    {
        if (GameSettings.isDialogOpen)
        {
            return;
        }

        GameSettings.isDialogOpen = true;
        GameController.Instance.playClick();
        changeMeatButton.SetActive(false);
        GuageController.Instance.gameObject.SetActive(false);
        SceneManager.LoadScene("SelectBullet", LoadSceneMode.Additive);
    }

    public void showTouchToContinueText()
    {
        touchToContinueText.SetActive(true);
    }

    public void hideTouchToContinueText()
    {
        touchToContinueText.SetActive(false);
    }

    void Update()
    {
        // Once the hole intro shows its prompt, a touch (or Space) ends it; StartHoleCamera's
        // OnDisable hides the prompt and gives the view back to the main camera.
        if (touchToContinueText.activeInHierarchy && (Input.touches.Any(x => x.phase == TouchPhase.Ended) || Input.GetKeyUp(KeyCode.Space)))
        {
            var intro = FindObjectOfType<StartHoleCamera>();
            if (intro != null)
            {
                intro.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// After the meters' Update, so the live power is the one shown this frame.
    /// </summary>
    void LateUpdate()
    {
        var power = CannonPower.Instance;
        if (power != null && power.state == PowerControl.MeterState.Running)
        {
            GameSettings.MeterShotPower = power.PowerRating;
        }
    }
}
