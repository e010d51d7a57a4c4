/*
 * Awards achievements and checks whether they are currently held, using records in
 * GameSettings.preferences.achievementsUnlocked keyed by achievementID. AwardAchievement first
 * runs the virtual onAwardAchievement hook, then writes and saves a record unless NotAchievable is
 * set, and marks the instance complete. HasAchievement treats a record as held forever when its
 * NextAvailable is 0, or for that many minutes after it was awarded. AchievementBullet uses the
 * hook to add NumberUnlocked of its bullet to the saved bullet inventory, and each class copies
 * its own fields through onCopyAchievement.
 */
using System;
using System.Linq;
using UnityEngine;


public class Achievement : MonoBehaviour
{
    /// <summary>
    /// Saved as the record's NextAvailable: 0 means the award never lapses, and a positive value is
    /// the number of minutes HasAchievement keeps reporting it as held.
    /// </summary>
    public double AchievableInMinutes = 0;

    public AchievementType achievementType { get; private set; }
    public Achievement(AchievementType type)
    {
        achievementType = type;
        isComplete = false;
        // AchievementController waits this many seconds after the award before it shows the
        // dismiss caption.
        PauseForSeconds = 2;
    }

    // A general achievement as a scene holds it: Unity makes components without arguments.
    public Achievement() : this(AchievementType.General) { }

    /// <summary>
    /// Format "N" gives 32 hex digits with no hyphens; OnHoleAward replaces this on its clones, and
    /// CopyAchievement replaces it on copies.
    /// </summary>
    public string achievementID = System.Guid.NewGuid().ToString("N");
    public string achievementName;
    /// <summary>
    /// When set, the hook still runs and isComplete still becomes true, but no record is saved, so
    /// HasAchievement stays false.
    /// </summary>
    public bool NotAchievable;
    public bool isComplete { get; protected set; }
    public Sprite achievementImage;
    public string achievementTitle = "Congratulations!";
    public bool inCampaignOnly = true;
    public float PauseForSeconds { get; protected set; }
    public void AwardAchievement()
    {
        onAwardAchievement();  // Customized

        if (!NotAchievable)
        {
            // Removing any earlier record with this id keeps at most one record per id, so
            // awarding again restarts the expiry window from now.
            GameSettings.preferences.achievementsUnlocked.Items = GameSettings.preferences.achievementsUnlocked.Items.Where(x => x.Id != this.achievementID).ToList();
            GameSettings.preferences.achievementsUnlocked.Items.Add(new AchievementAwarded() { AchievedOn = System.DateTime.Now.ToUniversalTime(),
                                                                                            Id = this.achievementID,
                                                                                    NextAvailable = this.AchievableInMinutes});
            GameSettings.preferences.Save();
        }

        isComplete = true;
    }
    public bool HasAchievement()
    {
        var cntTime = GameSettings.CurrentDateTime.ToUniversalTime();

        // Example: NextAvailable 60 and awarded 45 minutes ago gives 45 < 60, so held; at 61
        // minutes it is false. A negative NextAvailable never counts as held.
        bool hasAchievement = GameSettings.preferences.achievementsUnlocked.Items.Any(x => x.Id == this.achievementID && (x.NextAvailable == 0 || (x.NextAvailable > 0 && cntTime.Subtract(x.AchievedOn.ToUniversalTime()).TotalMinutes < x.NextAvailable)));
        return hasAchievement;
    }

    protected virtual void onAwardAchievement()
    {
    }

    public Achievement CopyAchievement(string id)
    {
        // Goes through the virtual hook so the copy keeps the runtime subtype and its fields; the
        // copy starts with isComplete false.
        return this.onCopyAchievement(id);
    }
    protected virtual Achievement onCopyAchievement(string id)
    {
        return new Achievement(this.achievementType)
        {
            achievementID = id,
            AchievableInMinutes = this.AchievableInMinutes,
            achievementImage = this.achievementImage,
            achievementName = this.achievementName,
            achievementTitle = this.achievementTitle,
            inCampaignOnly = this.inCampaignOnly,
            NotAchievable = this.NotAchievable
        };
    }
}


public class AchievementBullet : Achievement
{
    public BulletData Bullet;
    public int NumberUnlocked = 1;


    public AchievementBullet() : base(AchievementType.UnlockBullet) { }

    protected override void onAwardAchievement()
    {
        // The image is filled here, before the controller reads it, because setAchievement awards
        // before it sets the sprite.
        if (this.achievementImage == null)
        {
            this.achievementImage = Bullet.ImageSelected;
        }

        // Adds to an existing stack for this bullet id, or starts a new stack of NumberUnlocked.
        var unlockedItem = GameSettings.preferences.bulletInventory.Items.FirstOrDefault(x => x.Id == Bullet.ID);

        if (unlockedItem == null)
        {
            GameSettings.preferences.bulletInventory.Items.Add(new BulletInventory() { Id = Bullet.ID, Count = NumberUnlocked });
        }else
        {
            unlockedItem.Count += NumberUnlocked;
        }

        // Saves the inventory now; the base class saves again after it writes the achievement
        // record.
        GameSettings.preferences.Save();
    }

    protected override Achievement onCopyAchievement(string id)
    {
        return new AchievementBullet()
        {
            achievementID = id,
            AchievableInMinutes = this.AchievableInMinutes,
            achievementImage = this.achievementImage,
            achievementName = this.achievementName,
            achievementTitle = this.achievementTitle,
            inCampaignOnly = this.inCampaignOnly,
            NotAchievable = this.NotAchievable,
            Bullet = this.Bullet,
            NumberUnlocked = this.NumberUnlocked
        };
    }
}
