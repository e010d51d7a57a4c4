/*
 * Runs the award scene for the head of HoleController.Instance.AchievementsToRun. Start hides the
 * UI, sets GameSettings.isDialogOpen and passes the first queued achievement to setAchievement,
 * which awards it and fills the title, image and, for bullets, the count. Update waits until the
 * achievement is complete and its pause has passed, then shows the touch caption. A released Space
 * key or an ended touch drops the head of the queue, clears the dialog flag and unloads the
 * "AwardAchievement" scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AchievementController : QUARENEXBaseMonoBehaviour<AchievementController>
{
    public Text AchievementTitle, SceneTitle, AchievementCount;
    public Image AchievementImage;
    public GameObject TouchCaption;


    Achievement _achievement;

    private float elaspedTime = 0;

    /// <summary>
    /// Replaced by the achievement's PauseForSeconds in setAchievement.
    /// </summary>
    private float maxElaspedTime = 2;

    public AchievementController() : base() { }

    // Use this for initialization
    void Start()
    {
        GameSettings.isDialogOpen = true;

        AchievementTitle.text = string.Empty;
        AchievementTitle.gameObject.SetActive(false);

        AchievementImage.sprite = null;
        AchievementImage.gameObject.SetActive(false);

        TouchCaption.SetActive(false);
        SceneTitle.text = string.Empty;
        AchievementCount.text = string.Empty;
        AchievementCount.gameObject.SetActive(false);
        // The queue must not be empty here: setAchievement reads PauseForSeconds from its argument
        // without a null check.
        this.setAchievement(HoleController.Instance.AchievementsToRun.FirstOrDefault());

        // Reset after awarding so the pause counts from the first Update.
        elaspedTime  = 0f;
    }

    void Update()
    {
        // Nothing counts until AwardAchievement has set isComplete.
        if(_achievement == null || !_achievement.isComplete)
        {
            return;
        }

        // deltaTime is scaled, so this counts scaled game time.
        elaspedTime += Time.deltaTime;

        if (elaspedTime > maxElaspedTime)
        {
            TouchCaption.SetActive(true);

            if (Input.GetKeyUp(KeyCode.Space))
            {
                // Skip(1) removes the achievement just shown, which Start took from the head of
                // the queue.
                HoleController.Instance.AchievementsToRun = HoleController.Instance.AchievementsToRun.Skip(1).ToList();
                GameSettings.isDialogOpen = false;

                SceneManager.UnloadSceneAsync("AwardAchievement");
                return;
            }
            else if (Input.touches.Any(x => x.phase == TouchPhase.Ended))
            {
                HoleController.Instance.AchievementsToRun = HoleController.Instance.AchievementsToRun.Skip(1).ToList();
                GameSettings.isDialogOpen = false;

                SceneManager.UnloadSceneAsync("AwardAchievement");
                return;
            }
        }
    }

    public void setAchievement(Achievement achievement)
    {
        _achievement = achievement;
        maxElaspedTime = _achievement.PauseForSeconds;
        // Awarding before reading the fields matters, because AchievementBullet fills in a missing
        // image in its hook.
        _achievement.AwardAchievement();

        SceneTitle.text = _achievement.achievementTitle;
        AchievementTitle.text = _achievement.achievementName;
        AchievementImage.sprite = _achievement.achievementImage;

        AchievementTitle.gameObject.SetActive(true);
        AchievementImage.gameObject.SetActive(true);

        // Matches AchievementBullet exactly, not its subclasses; a count of zero or less leaves
        // the count label hidden.
        if (achievement.GetType() == typeof(AchievementBullet))
        {
            var bullet = (AchievementBullet)achievement;

            if(bullet.NumberUnlocked > 0)
            {
                AchievementCount.text = string.Format("+{0}", bullet.NumberUnlocked);
                AchievementCount.gameObject.SetActive(true);
            }
        }
    }
}
