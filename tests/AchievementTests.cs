/*
 * Tests achievement awards on the host's simulated frame loop. When a hole object carrying
 * OnHoleAward is hit, it queues copies of its achievement templates in
 * HoleController.AchievementsToRun, and the AwardAchievement scene then shows them one at a time.
 * The helpers build the award scene, inactive prefab templates and a bare hole. Hit clears the
 * queue, starts a new award for one frame, calls GetAvailableAchievements directly and returns the
 * names that were queued. The tests cover mode filtering, cooldowns, rewards that leave no record,
 * queuing only once per award, and dismissing by key or touch after the pause.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AchievementTests : GameTest
{
    private static GameObject Child(GameObject parent, string name)
    {
        return ChooseBulletTests.Child(parent, name);
    }

    // The AwardAchievement scene as its file holds it.
    private static void RegisterAwardScene()
    {
        Host.RegisterScene("AwardAchievement", () =>
        {
            var root = new GameObject("AwardAchievement");
            // The root stays inactive while its fields are wired, so the controller is enabled
            // only once every reference is set.
            root.SetActive(false);
            var award = root.AddComponent<AchievementController>();
            award.SceneTitle = Child(root, "SceneTitle").AddComponent<Text>();
            award.AchievementTitle = Child(root, "Name").AddComponent<Text>();
            award.AchievementCount = Child(root, "Count").AddComponent<Text>();
            award.AchievementImage = Child(root, "Image").AddComponent<Image>();
            award.TouchCaption = Child(root, "TouchCaption");
            root.SetActive(true);
        });
    }

    // An achievement prefab asset.
    private static T Template<T>(string name, bool campaignOnly = true, double minutes = 0) where T : Achievement
    {
        var prefab = new GameObject(name);
        // Kept inactive so the template itself never runs; only what is queued from it is awarded.
        prefab.SetActive(false);
        Host.MakeAsset(prefab);
        var achievement = prefab.AddComponent<T>();
        achievement.achievementName = name;
        achievement.inCampaignOnly = campaignOnly;
        achievement.AchievableInMinutes = minutes;
        return achievement;
    }

    // An object of a hole that bullets can hit, holding the hole's achievement templates.
    private static OnHoleAward Award(GameObject hole, params Achievement[] templates)
    {
        var tree = Child(hole, "Tree");
        // The collider is what a bullet's collision hits.
        tree.AddComponent<CapsuleCollider>();
        var award = tree.AddComponent<OnHoleAward>();
        award.AchievementId = "tree";
        award.Achievements = templates.ToList();
        return award;
    }

    // A bare hole with a fresh copy of the award, started; returns what a hit queues.
    private static string[] Hit(params Achievement[] templates)
    {
        // The hole and its HoleController are reused across calls, so repeated Hits in one test
        // share one queue. Each call adds another Tree object with a new award, so an earlier
        // award having been hit does not block later calls.
        var hole = HoleController.Instance != null ? HoleController.Instance.gameObject : new GameObject("Hole");
        var holeController = hole.GetComponent<HoleController>() ?? hole.AddComponent<HoleController>();
        holeController.AchievementsToRun.Clear();
        var award = Award(hole, templates);
        // One frame lets the new award start before it is asked for achievements.
        Host.RunFrames(1);
        award.GetAvailableAchievements(Vector3.zero, hole.transform);
        return holeController.AchievementsToRun.Select(x => x.achievementName).ToArray();
    }

    private static BulletInventory Bombs()
    {
        // The inventory entry with Id 2; an AchievementBullet whose bullet has ID 2 adds to it.
        return GameSettings.preferences.bulletInventory.Items.First(x => x.Id == 2);
    }

    private static void Dismiss(bool byTouch)
    {
        if (byTouch)
        {
            // The ended touch is held for two 0.02 s frames and then cleared, so it is seen
            // exactly once.
            Host.SetTouches(new Touch { phase = TouchPhase.Ended });
            Host.RunFrames(2, 0.02f);
            Host.SetTouches();
        }
        else
        {
            // Space is held for one full fixed-step frame and then released; the later frames let
            // the dismissal and the scene change take effect.
            Host.SetKey(KeyCode.Space, true);
            Host.RunFrames(1, 0.02f);
            Host.SetKey(KeyCode.Space, false);
            // The release comes on a frame too short for a fixed step.
            Host.RunFrames(1, 0.002f);
            Host.RunFrames(2, 0.02f);
        }
    }

    [Fact]
    public void ABulletHitQueuesTheHolesAwardsAndTheyAreShownOneAtATime()
    {
        GameSettings.isCampaignMode = true;
        CourseScene.Register();
        RegisterAwardScene();
        Host.LoadFirstScene("Course");
        var game = GameController.Instance;
        var bombs = Template<AchievementBullet>("Bomb Bonus");
        bombs.Bullet = game.bulletPrefabs[1];
        bombs.NumberUnlocked = 3;
        // Added to the first hole's prefab, so the hole the game builds from it carries a copy,
        // found again below through GetHole.
        Award(GameSettings.currentHolePrefabs[0].gameObject, bombs, Template<Achievement>("Long Drive")).transform.localPosition = new Vector3(0f, 0f, 40f);
        Host.RunFrames(2);

        var tree = game.GetHole().GetComponentsInChildren<OnHoleAward>()[0];
        var bullet = RewardedAdTests.Shoot();
        Host.Collide(bullet, tree.gameObject, tree.transform.position, Vector3.up, Vector3.forward * 20f);
        var queued = HoleController.Instance.AchievementsToRun.ToList();
        // Ids follow the template order: the first is the award's id, "tree", and the second gets
        // "tree2".
        Assert.Equal(new[] { "tree", "tree2" }, queued.Select(x => x.achievementID));
        int count = ((AchievementBullet)queued[0]).NumberUnlocked;
        // The queued copy's count lies between 1 and the template's 3, and the inventory below
        // ends with exactly that many bombs.
        Assert.InRange(count, 1, 3);

        Host.RunFrames(2);
        var award = AchievementController.Instance;
        Assert.Equal(new[] { "Congratulations!", "Bomb Bonus", "+" + count }, new[] { award.SceneTitle.text, award.AchievementTitle.text, award.AchievementCount.text });
        Assert.Equal(count, Bombs().Count);
        // A newly constructed UserPreferences already lists the unlock, so it was saved and not
        // only kept in memory.
        Assert.Contains(new UserPreferences().achievementsUnlocked.Items, x => x.Id == "tree");
        Assert.False(award.TouchCaption.activeSelf);

        // Not before the pause.
        Dismiss(false);
        Assert.Same(award, AchievementController.Instance);
        Host.RunSeconds(2f);
        Assert.True(award.TouchCaption.activeSelf);
        Dismiss(false);
        // Unity-style equality: a destroyed controller compares equal to null.
        Assert.True(award == null);
        award = AchievementController.Instance;
        Assert.Equal("Long Drive", award.AchievementTitle.text);
        // A plain Achievement has no count, so its count text is hidden.
        Assert.False(award.AchievementCount.gameObject.activeSelf);
        Assert.True(GameSettings.isDialogOpen);

        Host.RunSeconds(2.1f);
        Dismiss(true);
        Assert.Null(AchievementController.Instance);
        Assert.Empty(HoleController.Instance.AchievementsToRun);
        Assert.False(GameSettings.isDialogOpen);
        Assert.Equal(new[] { "tree", "tree2" }, GameSettings.preferences.achievementsUnlocked.Items.Select(x => x.Id));
    }

    [Theory]
    [InlineData(true, "Campaign", "tree")]
    [InlineData(false, "Practice", "tree2")]
    public void OnlyTheModesAwardsAreCloned(bool campaign, string name, string id)
    {
        GameSettings.isCampaignMode = campaign;
        // A template with inCampaignOnly false is queued only outside campaign mode. Its id still
        // comes from its position: "Practice", the second template, gets "tree2" even when it is
        // queued alone.
        Assert.Equal(new[] { name }, Hit(Template<Achievement>("Campaign"), Template<Achievement>("Practice", false)));
        Assert.Equal(id, HoleController.Instance.AchievementsToRun[0].achievementID);
    }

    [Fact]
    public void AHeldAwardComesBackOnlyOnceItsCooldownHasPassed()
    {
        // "Daily" may come back after 30 minutes; "Once", with 0 minutes, never comes back once it
        // has been awarded.
        var templates = new[] { Template<Achievement>("Daily", false, 30), Template<Achievement>("Once", false) };
        Hit(templates);
        HoleController.Instance.AchievementsToRun.ForEach(x => x.AwardAchievement());
        Assert.Empty(Hit(templates));

        // 29 minutes back keeps "Daily" inside its cooldown; another 2 minutes (31 in total) lets
        // it through, while "Once" stays held.
        GameSettings.preferences.achievementsUnlocked.Items.ForEach(x => x.AchievedOn = x.AchievedOn.AddMinutes(-29));
        Assert.Empty(Hit(templates));
        GameSettings.preferences.achievementsUnlocked.Items.ForEach(x => x.AchievedOn = x.AchievedOn.AddMinutes(-2));
        Assert.Equal(new[] { "Daily" }, Hit(templates));
    }

    [Fact]
    public void NotAchievableGrantsTheRewardWithoutKeepingARecord()
    {
        var bullet = new GameObject("Bomb").AddComponent<BulletData>();
        bullet.ID = 2;
        var bombs = Template<AchievementBullet>("Bomb Bonus", false);
        bombs.Bullet = bullet;
        // The reward is granted, but no unlock record is kept, so the same award is offered again
        // on the next hit.
        bombs.NotAchievable = true;

        Assert.Equal(new[] { "Bomb Bonus" }, Hit(bombs));
        HoleController.Instance.AchievementsToRun[0].AwardAchievement();
        Assert.Equal(1, Bombs().Count);
        Assert.Empty(GameSettings.preferences.achievementsUnlocked.Items);
        Assert.Equal(new[] { "Bomb Bonus" }, Hit(bombs));
    }

    [Fact]
    public void OnlyTheFirstHitQueues()
    {
        Hit(Template<Achievement>("Practice", false));
        var award = UnityEngine.Object.FindObjectOfType<OnHoleAward>();
        HoleController.Instance.AchievementsToRun.Clear();
        // A second call on an award that has already been hit queues nothing, even with a null
        // hole transform.
        award.GetAvailableAchievements(Vector3.zero, null);
        Assert.Empty(HoleController.Instance.AchievementsToRun);
        Assert.True(award.HasAchievement);
    }
}
