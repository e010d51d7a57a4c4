/*
 * Checks the bullet picker opened from the course. The file builds the SelectBullet scene by hand,
 * loads the Course scene with two extra bullet prefabs and a chosen saved inventory, and checks
 * what the picker shows, what it equips and that closing it restores the course controls. Course
 * has to run first, then OpenPicker clicks the course's change-meat button and waits three frames
 * for the picker scene. RegisterPicker, Child and AssertPickerClosedWithControlsBack are internal
 * so other test classes can reuse them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChooseBulletTests : GameTest
{
    internal static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    // The SelectBullet scene as its file holds it: the picker, its info panel and a bullet button
    // for each of the four bullets below, with the earn-by-ad controller if asked.
    internal static void RegisterPicker(bool withAds = false)
    {
        // The scene root stays inactive until every field is set. The five sliders are assigned in
        // the order distance, bounce, friction, accuracy, spin, matching the order of the values
        // that Bullet takes.
        Host.RegisterScene("SelectBullet", () =>
        {
            var root = new GameObject("SelectBullet");
            root.SetActive(false);
            var picker = root.AddComponent<SelectBulletScene>();
            picker.infoPanel = Child(root, "InfoPanel");
            picker.title = Child(picker.infoPanel, "Title").AddComponent<Text>();
            picker.selectBulletImage = Child(picker.infoPanel, "Image").AddComponent<Image>();
            picker.infoPlayButton = Child(picker.infoPanel, "Play");
            var s = new[] { "Distance", "Bounce", "Friction", "Accuracy", "Spin" }.Select(n => Child(picker.infoPanel, n).AddComponent<Slider>()).ToArray();
            (picker.distanceSlider, picker.bounceSlider, picker.frictionSlider, picker.accuracySlider, picker.spinSlider) = (s[0], s[1], s[2], s[3], s[4]);
            // Four buttons, Bullet1 to Bullet4. Each has a Select image, a Locked overlay, a
            // title, and a "Times" label whose Count child shows how many the player owns.
            for (int i = 1; i <= 4; i++)
            {
                var button = Child(root, "Bullet" + i).AddComponent<BulletButton>();
                button.selectButton = Child(button.gameObject, "Select");
                button.selectButton.AddComponent<Image>();
                Child(button.selectButton, "MeatImage").AddComponent<Image>();
                button.locked = Child(button.gameObject, "Locked");
                Child(button.locked, "MeatImage").AddComponent<Image>();
                button.titleText = Child(button.gameObject, "Title").AddComponent<Text>();
                var times = Child(button.gameObject, "Times");
                times.AddComponent<Text>();
                button.CountText = Child(times, "Count").AddComponent<Text>();
                // Each button gets two separate sprite instances so tests can tell with
                // Assert.Same which one the select image shows.
                button.selectedItemButton = new Sprite();
                button.selectedItemNotButton = new Sprite();
            }
            if (withAds)
            {
                root.AddComponent<RewardAdEarnBullet>();
            }
            root.SetActive(true);
        });
    }

    // The Course scene with two more bullets: Meat (free), Bomb (id 2), Cluster (id 3), Napalm (id 4):
    // each bullet's id is its place in bulletPrefabs.
    private static GameController Course(params (int id, int count)[] inventory)
    {
        CourseScene.Register();
        RegisterPicker();
        Host.LoadFirstScene("Course");
        Host.RunFrames(2);
        var game = GameController.Instance;
        // Cluster (id 3) has the values 0.7, 0.2, 0.4, 0.9, 0.3 that the info test reads back from
        // the sliders. Napalm (id 4) has 0.1 everywhere.
        game.bulletPrefabs.Add(Bullet("Cluster", 3, 0.7f, 0.2f, 0.4f, 0.9f, 0.3f));
        game.bulletPrefabs.Add(Bullet("Napalm", 4, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f));
        // The saved inventory starts with ids 3 to 6 at 0.
        var items = GameSettings.preferences.bulletInventory.Items;
        // Saved entries for the given ids are replaced. For example, Course((2, 100), (3, 99))
        // drops the saved Ids 2 and 3 and adds counts 100 and 99, while Napalm keeps the saved 0.
        items.RemoveAll(x => inventory.Any(y => y.id == x.Id));
        items.AddRange(inventory.Select(x => new BulletInventory { Id = x.id, Count = x.count }));
        return game;
    }

    private static BulletData Bullet(string title, int id, params float[] values)
    {
        var prefab = new GameObject(title);
        // The prefab is inactive and registered as an asset, so it works as a template the course
        // can clone.
        prefab.SetActive(false);
        Host.MakeAsset(prefab);
        var data = prefab.AddComponent<BulletData>();
        data.Title = title;
        data.ID = id;
        data.Image = new Sprite();
        (data.DistanceValue, data.BounceValue, data.FrictionValue, data.AccuracyValue, data.SpinValue) = (values[0], values[1], values[2], values[3], values[4]);
        return data;
    }

    private static SelectBulletScene OpenPicker()
    {
        // The click hides the change-meat button and the gauge at once. The picker scene is only
        // ready after the three frames that follow.
        UIInputController.Instance.OnChangeMeatButtonClick();
        Assert.False(UIInputController.Instance.changeMeatButton.activeSelf);
        Assert.False(GuageController.Instance.gameObject.activeSelf);
        Host.RunFrames(3);
        return SelectBulletScene.Instance;
    }

    private static BulletButton[] Buttons(SelectBulletScene picker)
    {
        // Includes inactive buttons because the info panel hides them, and sorts by name so index
        // 0 is Bullet1.
        return picker.gameObject.GetComponentsInChildren<BulletButton>(true).OrderBy(b => b.name).ToArray();
    }

    internal static void AssertPickerClosedWithControlsBack()
    {
        // One frame lets the picker scene unload, after which the dialog flag is clear and the
        // course controls are back.
        Host.RunFrames(1);
        Assert.Null(SelectBulletScene.Instance);
        Assert.False(GameSettings.isDialogOpen);
        Assert.True(UIInputController.Instance.changeMeatButton.activeSelf);
        Assert.True(GuageController.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void PickerShowsTheInventoryAndEquipsThePick()
    {
        var game = Course((2, 100), (3, 99));
        var buttons = Buttons(OpenPicker());

        Assert.True(GameSettings.isDialogOpen);
        // Meat shows no count and no "x". A count of 100 shows "99+", 99 shows "99", and 0 shows
        // "0" with the lock over it. Only the equipped Meat uses the selected sprite.
        Assert.Equal(new[] { "Meat", "Bomb", "Cluster", "Napalm" }, buttons.Select(b => b.titleText.text));
        Assert.All(buttons, b => Assert.True(b.gameObject.activeSelf));
        Assert.Equal(new[] { true, true, true, false }, buttons.Select(b => b.selectButton.activeSelf));
        Assert.Equal(new[] { false, false, false, true }, buttons.Select(b => b.locked.activeSelf));
        Assert.Equal(new[] { "", "99+", "99", "0" }, buttons.Select(b => b.CountText.text));
        Assert.Equal(new[] { "", "x", "x", "x" }, buttons.Select(b => b.CountText.transform.parent.GetComponent<Text>().text));
        Assert.Same(buttons[0].selectedItemButton, buttons[0].selectButton.GetComponent<Image>().sprite);
        Assert.Same(buttons[1].selectedItemNotButton, buttons[1].selectButton.GetComponent<Image>().sprite);

        // Selecting id 3 equips it, plays the click sound and closes the picker.
        SelectBulletScene.Instance.meatButtonSelect(3);
        Assert.Equal(3, game.CurrentBullet);
        Assert.True(game.clickSound.isPlaying);
        AssertPickerClosedWithControlsBack();
    }

    [Fact]
    public void InfoFillsTheSlidersAndOffersPlayOnlyWhenUnlocked()
    {
        var game = Course((3, 2));
        var picker = OpenPicker();
        var buttons = Buttons(picker);

        // Napalm has a count of 0, so its info panel opens without a Play button and all bullet
        // buttons are hidden.
        picker.meatButtonInfo(4);
        Assert.True(picker.infoPanel.activeSelf);
        Assert.False(picker.infoPlayButton.activeSelf);
        Assert.Equal("Napalm", picker.title.text);
        Assert.All(buttons, b => Assert.False(b.gameObject.activeSelf));

        picker.meatButtonInfo(3);
        Assert.True(picker.infoPlayButton.activeSelf);
        Assert.Equal("Cluster", picker.title.text);
        // Because bullet ids start at 1 for Meat, id 3 maps to bulletPrefabs[2].
        Assert.Same(game.bulletPrefabs[2].Image, picker.selectBulletImage.sprite);
        Assert.Equal(new[] { 0.7f, 0.2f, 0.4f, 0.9f, 0.3f }, new[] { picker.distanceSlider, picker.bounceSlider, picker.frictionSlider, picker.accuracySlider, picker.spinSlider }.Select(s => s.value));

        // backClick hides the info panel and shows the bullet buttons again.
        picker.backClick();
        Assert.False(picker.infoPanel.activeSelf);
        Assert.All(buttons, b => Assert.True(b.gameObject.activeSelf));

        // -1 plays the bullet last shown in the info panel.
        picker.meatButtonSelect(-1);
        Assert.Equal(3, game.CurrentBullet);
        AssertPickerClosedWithControlsBack();
    }

    [Fact]
    public void CloseKeepsTheBullet()
    {
        // Owning a Bomb does not change the bullet when the picker is closed. The equipped id
        // stays 1, and the click sound still plays.
        var game = Course((2, 1));
        OpenPicker().close();
        Assert.Equal(1, game.CurrentBullet);
        Assert.True(game.clickSound.isPlaying);
        AssertPickerClosedWithControlsBack();
    }
}
