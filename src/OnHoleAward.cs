/*
 * Sets up and hands out the achievements for one hole. Start clones each configured achievement
 * that matches the current campaign mode as a child, gives it an id made from AchievementId, and
 * picks a random unlock count for bullet awards. The first call to GetAvailableAchievements queues
 * the clones that are not currently held onto HoleController.Instance.AchievementsToRun and spawns
 * AwardEffect; any later call returns at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OnHoleAward : MonoBehaviour
{

    public string AchievementId = System.Guid.NewGuid().ToString();

    public List<Achievement> Achievements;

    private bool hasCollected = false;

    public bool HasAchievement
    {
        get
        {
            return this.hasCollected;
        }
    }
    public GameObject AwardEffect;

    private List<Achievement> awardAchievements;

    // Use this for initialization
    void Start()
    {
        awardAchievements = new List<Achievement>();
        if (this.Achievements == null)
        {
            this.Achievements = new List<Achievement>();
        }
        // cnt counts every configured entry, filtered or not, so ids follow list position: the
        // first gets AchievementId alone and the third gets AchievementId followed by "3".
        var cnt = 1;
        this.Achievements.ForEach(x =>
        {
            if ((GameSettings.isCampaignMode && x.inCampaignOnly) ||
                (!GameSettings.isCampaignMode && !x.inCampaignOnly))
            {

                // The clone gets the new id, so the configured achievement x keeps its own.
                var clone = Instantiate(x);
                clone.transform.parent = this.transform;
                clone.achievementID = string.Format("{0}{1}", AchievementId, cnt > 1 ? cnt.ToString() : string.Empty);

                if (clone is AchievementBullet)
                {
                    var numUnlocked = ((AchievementBullet)clone).NumberUnlocked;
                    // Range's integer maximum is exclusive, so this yields 0 to numUnlocked.
                    // Example: NumberUnlocked 3 gives 0 to 3 and 0 is raised to 1, so 1 comes up
                    // twice as often; NumberUnlocked 0 ends up as 1.
                    var unlockCount = UnityEngine.Random.Range(0, numUnlocked + 1);

                    if (unlockCount > numUnlocked)
                    {
                        unlockCount = numUnlocked;
                    }
                    else if (unlockCount < 1)
                    {
                        unlockCount = 1;
                    }

                    ((AchievementBullet)clone).NumberUnlocked = unlockCount;

                }

                awardAchievements.Add(clone);
            }

            cnt++;
        });
    }

    public void GetAvailableAchievements(Vector3 contactPoint, Transform hitTransform)
    {
        if (hasCollected)
        {
            return;
        }

        // Mark this so the other bullet does not release the achievements
        hasCollected = true;

        // Filters again by campaign mode, then drops achievements whose saved record still counts
        // as held.
        var achievementsToRun = this.awardAchievements != null ? this.awardAchievements.Where(x => 
        (GameSettings.isCampaignMode && x.inCampaignOnly) ||
                   (!GameSettings.isCampaignMode && !x.inCampaignOnly)).Where(x => !x.HasAchievement()).ToList() : new List<Achievement>();

        // With no HoleController nothing is queued, yet hasCollected stays set, so this hole gives
        // no awards afterwards.
        if (HoleController.Instance != null && achievementsToRun.Count > 0)
        {
            HoleController.Instance.AchievementsToRun.AddRange(achievementsToRun);

            if (AwardEffect != null)
            {
                var effect = Instantiate(AwardEffect, contactPoint, Quaternion.Euler(0, 0, 0));
                // The effect is destroyed after 4 seconds and, being parented to hitTransform,
                // moves with the object that was hit.
                Destroy(effect, 4f);
                effect.transform.parent = hitTransform;
            }
        }
    }
}
