/*
 * Tests the twelve-item prize wheel that the menu's free spin button opens. BuildWheel adds the
 * items in a fixed order, each one turned 30 degrees past the last, and the tests expect
 * wheel.children in that order: 0 Bomb, 1 Nothing, 2 Mystery, 3 Free Spin, 4 Prize, 5 Rocket, 6
 * Dud, then Nothing. Flick and SpinOut drive a real spin, while Settle picks the winner with
 * overrideWin and lets a wheel at rest finish at once. Tap dismisses the win panel. The tests
 * check the panel's texts and sprite, the bullet inventory through Count, and the spin ladder,
 * spinLevel and nextSpinOn, after the tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpinWheelTests : GameTest
{
    /// <summary>
    /// Names of the scenes whose registered build ran; only CollectPrize adds to it.
    /// </summary>
    private readonly List<string> loaded = new List<string>();
    private SpinnerController wheel;
    private SpinWinController win;

    // The SpinForPrize scene: twelve items 30 degrees apart (item k at k * 30) and the win panel.
    private void BuildWheel()
    {
        var root = new GameObject("SpinForPrize");
        root.SetActive(false);
        var wheelObject = Child(root, "Wheel");
        wheel = wheelObject.AddComponent<SpinnerController>();
        wheelObject.AddComponent<AudioSource>().clip = new AudioClip();
        // Angular drag 1 lets a flicked wheel slow down to a stop.
        wheelObject.AddComponent<Rigidbody2D>().angularDrag = 1f;
        wheel.closeButton = Child(root, "CloseButton");
        wheel.lightContainer = Child(root, "Lights");
        Child(wheel.lightContainer, "Light").AddComponent<Image>();
        Bullet("Bomb", 3, 5);
        Item<SlotSpinItem>("Nothing", 0);
        var mystery = Item<SlotSpinItemMistery>("Mystery", 2);
        mystery.multiplierText = Label(mystery.gameObject);
        var freeSpin = Item<SlotSpinItemFreeSpin>("Free Spin", 1);
        freeSpin.captionText = Label(freeSpin.gameObject);
        Item<SlotSpinItemPrize>("Prize", 1);
        Bullet("Rocket", 9, 3);
        Bullet("Dud", 5, 0);
        // Fills slots 7 to 11 with Nothing items, making twelve in all.
        while (wheel.transform.childCount < 12)
        {
            Item<SlotSpinItem>("Nothing", 0);
        }

        var panel = Child(root, "WinPanel");
        win = panel.AddComponent<SpinWinController>();
        win.container = Child(panel, "Container");
        win.TouchCaption = Child(panel, "TouchCaption");
        win.titleText = Label(win.container);
        win.xText = Label(win.container);
        win.xMultiplierText = Label(win.container);
        win.prizeImage = Child(win.container, "Prize").AddComponent<Image>();
        root.SetActive(true);
    }

    private T Item<T>(string title, float quantity) where T : SlotSpinItem
    {
        var go = Child(wheel.gameObject, title);
        // Child has already parented the new object, hence childCount - 1: the seventh item, Dud
        // (k = 6), sits at 180 degrees.
        go.transform.localRotation = Quaternion.Euler(0f, 0f, (wheel.transform.childCount - 1) * 30f);
        go.AddComponent<Image>();
        var item = go.AddComponent<T>();
        item.Title = title;
        item.Quantity = quantity;
        item.image = Child(go, "Icon").AddComponent<Image>();
        // Each sprite is named after its title, so sprite identity tells which item a copied image
        // came from.
        item.image.sprite = new Sprite { name = title };
        return item;
    }

    private void Bullet(string title, int id, float quantity)
    {
        var item = Item<SlotSpinItemBullet>(title, quantity);
        item.multiplierText = Label(item.gameObject);
        item.bulletData = Child(item.gameObject, "Data").AddComponent<BulletData>();
        item.bulletData.ID = id;
    }

    private static Text Label(GameObject parent)
    {
        return Child(parent, "Text").AddComponent<Text>();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    // The menu, then its free spin button adds the wheel.
    private StartGameController OpenWheel()
    {
        StartGameScene.Register();
        Host.RegisterScene("SpinForPrize", BuildWheel);
        Host.RegisterScene("CollectPrize", () => loaded.Add("CollectPrize"));
        Host.LoadFirstScene("StartGame");
        Host.RunFrames(1);
        var menu = StartGameController.Instance;
        menu.playFreeSpin();
        Host.RunFrames(2);
        return menu;
    }

    // A leftward flick of eight moves.
    private void Flick()
    {
        // The touch begins at (800, 1000), moves eight times 60 px further left, one frame apart,
        // and ends 540 px left of the start; the touches are then cleared.
        var at = new Vector2(800f, 1000f);
        Host.SetTouches(new Touch { fingerId = 1, position = at, phase = TouchPhase.Began });
        Host.RunFrames(1);
        for (int i = 1; i <= 9; i++)
        {
            var phase = i < 9 ? TouchPhase.Moved : TouchPhase.Ended;
            Host.SetTouches(new Touch { fingerId = 1, position = at + new Vector2(-60f * i, 0f), phase = phase });
            Host.RunFrames(1);
        }
        Host.SetTouches();
    }

    // Runs until the wheel stops, then until the prize shows; returns the frames spun.
    private int SpinOut()
    {
        var body = wheel.GetComponent<Rigidbody2D>();
        int frames = 0;
        // Loops until the angular velocity is exactly zero, failing after 900 frames.
        while (body.angularVelocity != 0f)
        {
            Host.RunFrames(1);
            Assert.True(++frames < 900, "the wheel never settled");
        }
        // Gives the win panel 1.6 s to appear after the wheel stops.
        Host.RunSeconds(1.6f);
        return frames;
    }

    // The wheel at rest with its spin flag set settles at once.
    private void Settle(int overrideWin)
    {
        wheel.overrideWin = overrideWin;
        wheel.isSpinning = true;
        Host.RunSeconds(1.6f);
        Assert.True(win.container.activeSelf);
    }

    private static void Tap()
    {
        // A lone Ended touch with tapCount 1, with no Began before it.
        Host.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, tapCount = 1 });
        Host.RunFrames(1);
        Host.SetTouches();
    }

    private static int Count(int id, UserPreferences prefs = null)
    {
        // Sums the counts of every inventory entry with that id; with no prefs, the live
        // GameSettings.preferences is used.
        return (prefs ?? GameSettings.preferences).bulletInventory.Items.Where(x => x.Id == id).Sum(x => x.Count);
    }

    [Fact]
    public void FlickSpinsTheWheelWhichSettlesOnTheOverrideBulletAndStepsTheLadder()
    {
        var menu = OpenWheel();
        Assert.False(menu.MenuObjects.activeSelf);
        Assert.False(win.container.activeSelf);
        wheel.overrideWin = 0;
        var start = wheel.transform.rotation;

        Flick();
        Assert.True(wheel.isSpinning);
        // The flick alone must give over 100 degrees per second of spin.
        Assert.True(Math.Abs(wheel.GetComponent<Rigidbody2D>().angularVelocity) > 100f);
        Host.RunFrames(1);
        Assert.False(wheel.closeButton.activeSelf);
        Assert.True(SpinOut() > 60);
        Assert.True(Quaternion.Angle(start, wheel.transform.rotation) > 30f);

        Assert.True(win.container.activeSelf);
        Assert.Equal("Bomb", win.titleText.text);
        // Bomb's quantity 5 shows as the multiplier and adds 5 bombs (id 3).
        Assert.Equal("5", win.xMultiplierText.text);
        Assert.Same(wheel.children[0].image.sprite, win.prizeImage.sprite);
        Assert.Equal(5, Count(3));

        Tap();
        Assert.Equal(1, GameSettings.preferences.spinLevel);
        // The first tap moves the ladder to level 1 with the next spin about 30 minutes away.
        Assert.InRange((GameSettings.preferences.nextSpinOn - DateTime.Now).TotalMinutes, 29, 30);
        Host.RunFrames(2);
        Assert.True(wheel == null);
        // The menu scene is loaded anew, with its spin button hidden.
        Assert.NotSame(menu, StartGameController.Instance);
        Assert.False(StartGameController.Instance.spinForPrize.activeSelf);

        // The bombs and the ladder level are still there after the restart.
        Restart();
        Assert.Equal(5, Count(3));
        Assert.Equal(1, GameSettings.preferences.spinLevel);
    }

    [Fact]
    public void ItemUnderThePointerWinsAndMysteryAddsItsQuantityToEveryWheelBullet()
    {
        OpenWheel();
        // Item 2 (at 60 degrees) comes to rest 5 degrees from the pointer.
        wheel.transform.rotation = Quaternion.Euler(0f, 0f, -55f);
        wheel.isSpinning = true;
        Host.RunSeconds(1.6f);
        Assert.Equal("Mystery", win.titleText.text);
        Assert.Equal("2", win.xMultiplierText.text);
        Assert.True(win.xText.gameObject.activeSelf);
        var saved = new UserPreferences();
        // Bomb (3), Rocket (9) and even the zero-quantity Dud (5) each get 2, while id 4, not on
        // the wheel, gets none.
        Assert.Equal(new[] { 2, 2, 2, 0 }, new[] { 3, 9, 5, 4 }.Select(id => Count(id, saved)));
    }

    [Fact]
    public void FreeSpinDoublesBulletsAndMysteryAndResetsTheWheelForAnotherFlick()
    {
        OpenWheel();
        var items = wheel.children;
        Settle(3);
        Assert.Equal("Free Spin", win.titleText.text);
        var slot = (SlotSpinItemFreeSpin)items[3];
        // Once won, the free spin slot turns into a Nothing item with item 1's sprite, quantity 0
        // and its caption hidden.
        Assert.Equal("Nothing", slot.Title);
        Assert.Same(items[1].image.sprite, slot.image.sprite);
        Assert.Equal(0f, slot.Quantity);
        Assert.False(slot.captionText.gameObject.activeSelf);
        // Quantities double: Bomb 5 to 10, Mystery 2 to 4, Rocket 3 to 6, and Dud stays 0.
        Assert.Equal(new[] { 10f, 4f, 6f, 0f }, new[] { 0, 2, 5, 6 }.Select(i => items[i].Quantity));
        Assert.Equal("10", ((SlotSpinItemBullet)items[0]).multiplierText.text);

        Tap();
        Assert.False(wheel.isSpinning);
        Assert.False(win.container.activeSelf);
        // Closing after a free spin leaves the wheel ready to spin and the ladder untouched at 0.
        Assert.Equal(0, GameSettings.preferences.spinLevel);

        wheel.overrideWin = 0;
        Flick();
        Assert.True(wheel.isSpinning);
        SpinOut();
        Assert.Equal("10", win.xMultiplierText.text);
        // The doubled Bomb pays out 10 bombs on the second spin.
        Assert.Equal(10, Count(3));
    }

    [Fact]
    public void PrizeWinOpensCollectPrizeWithWinPrize()
    {
        var menu = OpenWheel();
        Settle(4);
        Assert.Equal("Prize", win.titleText.text);
        // A prize win shows no multiplier.
        Assert.False(win.xText.gameObject.activeSelf);
        Tap();
        Assert.True(GameSettings.winPrize);
        Host.RunFrames(2);
        Assert.Equal(new[] { "CollectPrize" }, loaded);
        Assert.True(wheel == null);
        // The same menu instance stays, so the menu is not reloaded, only CollectPrize's build
        // runs.
        Assert.Same(menu, StartGameController.Instance);
        Assert.Equal(0, GameSettings.preferences.spinLevel);
    }

    [Theory]
    [InlineData(0, false, 1, 30)]
    [InlineData(1, false, 2, 60)]
    [InlineData(2, false, 3, 120)]
    [InlineData(3, false, 4, 240)]
    [InlineData(6, false, 7, 240)]
    [InlineData(2, true, 2, -1)]
    public void ZeroQuantityBulletIsAPlainItemAndClosingStepsTheLadder(int level, bool courseDone, int newLevel, int minutes)
    {
        var prefs = GameSettings.preferences;
        // Every case starts from level 0.
        Assert.Equal(0, prefs.spinLevel);
        prefs.spinLevel = level;
        var before = prefs.nextSpinOn;
        OpenWheel();
        // Both flags are set together from courseDone.
        GameSettings.isCampaignMode = GameSettings.isCourseComplete = courseDone;
        Settle(6);
        Assert.Equal("Dud", win.titleText.text);
        Assert.False(win.xText.gameObject.activeSelf);
        // The Dud's quantity of 0 shows no multiplier and adds no bullets.
        Assert.Equal(0, Count(5));

        Tap();
        Assert.Equal(newLevel, prefs.spinLevel);
        // In the data the wait goes 30, 60, 120, 240 minutes for levels 0 to 3 and is 240 again at
        // level 6; a course-done case passes -1, keeping the level and leaving nextSpinOn
        // unchanged.
        if (minutes < 0)
        {
            Assert.Equal(before, prefs.nextSpinOn);
        }
        else
        {
            // Allows a minute of slack below the expected wait.
            Assert.InRange((prefs.nextSpinOn - DateTime.Now).TotalMinutes, minutes - 1, minutes);
        }
        Host.RunFrames(2);
        Assert.True(wheel == null);
    }
}
