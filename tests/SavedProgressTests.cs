/*
 * Checks that player progress written through GameSettings.preferences comes back after a restart,
 * and how loading copes when stored entries are damaged. SetProgress moves every value off its
 * default and saves. Each test then calls Restart and reads GameSettings.preferences again, which
 * must be a new object loaded from PlayerPrefs and from prefs.json under PrefsFolder. Values are
 * stored as EncryptionCipher text. Each key is read on its own, so one bad entry resets only its
 * own setting.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SavedProgressTests : GameTest
{
    private static readonly DateTime PrizeOn = new DateTime(2031, 5, 6, 7, 8, 9);
    private static readonly DateTime SpinOn = new DateTime(2032, 1, 2, 3, 4, 5);

    // Sets every saved value away from its default (the first read loads the stored values).
    private static UserPreferences SetProgress()
    {
        var p = GameSettings.preferences;
        // A zero balance shows the store starts empty, so every value set below differs from what
        // a fresh load gives.
        Assert.Equal(0, p.coins);
        p.coins = 42;
        p.skins = new[] { "Red", "Gold" }.ToList();
        p.helpLevel = 3;
        p.skinIndex = 2;
        p.prizeLevel = 2;
        p.nextPrizeOn = PrizeOn;
        p.spinLevel = 4;
        p.nextSpinOn = SpinOn;
        // First throws unless the inventory already holds an item with Id 5; it does, because the
        // first read seeds Ids 3 to 6.
        p.bulletInventory.Items.First(x => x.Id == 5).Count = 7;
        p.achievementsUnlocked.Items.Add(new AchievementAwarded { Id = "ace", NextAvailable = 60 });
        // The last argument comes back after the restart as TimeElapsed "00:01:05", so 65.5
        // seconds keeps only whole seconds.
        p.Scoring.AddScore(1, 2, 27, 1, 4, 65.5f);
        // Music is muted through GameSettings, but the other two flags are set through
        // preferences. After the restart, soundEffects false reads as MuteSoundEffects true and
        // canVibrate true as MuteVibrations false.
        GameSettings.MuteBackgroundMusic = true;
        p.soundEffects = false;
        p.canVibrate = true;
        p.Save();
        return p;
    }

    [Fact]
    public void ProgressSurvivesARestart()
    {
        var before = SetProgress();
        Restart();
        var p = GameSettings.preferences;
        // A different instance proves the values below were read from storage, not kept in memory.
        Assert.NotSame(before, p);

        Assert.Equal(42, p.coins);
        Assert.Equal(new[] { "Red", "Gold" }, p.skins);
        Assert.Equal(3, p.helpLevel);
        Assert.Equal(2, p.skinIndex);
        Assert.Equal(2, p.prizeLevel);
        Assert.Equal(PrizeOn, p.nextPrizeOn);
        Assert.Equal(4, p.spinLevel);
        Assert.Equal(SpinOn, p.nextSpinOn);
        // The seeded Ids and their order survive, with only Id 5 changed.
        Assert.Equal("3:0 4:0 5:7 6:0", string.Join(" ", p.bulletInventory.Items.Select(x => x.Id + ":" + x.Count)));
        var award = Assert.Single(p.achievementsUnlocked.Items);
        Assert.Equal("ace", award.Id);
        Assert.Equal(60, award.NextAvailable);
        var attempt = Assert.Single(GameSettings.GetTourCourseScore(1, 2));
        Assert.Equal(2, attempt.CurrentHole);
        Assert.Equal(4, attempt.holes.Single().score);
        Assert.Equal("00:01:05", attempt.TimeElapsed);
        Assert.True(GameSettings.MuteBackgroundMusic);
        Assert.True(GameSettings.MuteSoundEffects);
        Assert.False(GameSettings.MuteVibrations);
    }

    [Fact]
    public void StoredTextIsCipheredAndACorruptedKeyFallsBackAlone()
    {
        SetProgress();
        var stored = File.ReadAllText(Path.Combine(PrefsFolder, "prefs.json"));
        // Neither the skin list nor the achievement appears as plain text in prefs.json.
        Assert.DoesNotContain("Gold", stored);
        Assert.DoesNotContain("ace", stored);
        Assert.NotEqual("42", PlayerPrefs.GetString("item1", null));
        // item1 holds the coin count, stored only as cipher text.
        Assert.Equal("42", EncryptionCipher.Decrypt(PlayerPrefs.GetString("item1", null)));

        // Plain text, a cut cipher text, a cipher of the wrong thing, and the flags' keys.
        PlayerPrefs.SetString("item1", "42");
        // Keeps only the first ten characters, so the cipher text can no longer be decrypted
        // whole.
        PlayerPrefs.SetString("svar.v6", PlayerPrefs.GetString("svar.v6", null).Substring(0, 10));
        PlayerPrefs.SetString("svar.v7", EncryptionCipher.Encrypt("{not json"));
        PlayerPrefs.SetString("svar.v9", "garbage");
        PlayerPrefs.SetString("svar.v10", "");
        PlayerPrefs.SetString("svar.v11", EncryptionCipher.Encrypt("maybe"));
        PlayerPrefs.Save();
        Restart();

        var p = GameSettings.preferences;
        // Each damaged key falls back to its default: plain "42" under item1 is rejected rather
        // than read, and the inventory is seeded again.
        Assert.Equal(0, p.coins);
        Assert.Equal(0, p.skinIndex);
        Assert.Equal(new[] { 3, 4, 5, 6 }, p.bulletInventory.Items.Select(x => x.Id));
        Assert.All(p.bulletInventory.Items, x => Assert.Equal(0, x.Count));
        // Defaults: vibration off, music and sound on.
        Assert.True(GameSettings.MuteVibrations);
        Assert.False(GameSettings.MuteBackgroundMusic);
        Assert.False(GameSettings.MuteSoundEffects);
        // The rest still loads.
        Assert.Equal(3, p.helpLevel);
        Assert.Equal(new[] { "Red", "Gold" }, p.skins);
        Assert.Equal(SpinOn, p.nextSpinOn);
        Assert.Equal("ace", p.achievementsUnlocked.Items.Single().Id);
        Assert.Single(GameSettings.GetTourCourseScore(1, 2));
    }

    [Fact]
    public void EmptyInventoryIsSeededAndSavedOnNextSave()
    {
        var p = GameSettings.preferences;
        Assert.Equal(new[] { 3, 4, 5, 6 }, p.bulletInventory.Items.Select(x => x.Id));
        // The seeded inventory is not written until Save runs.
        Assert.Null(PlayerPrefs.GetString("svar.v7", null));
        p.Save();
        // After Save, svar.v7 holds the inventory as JSON, including the item with Id 6.
        Assert.Contains("\"Id\":6", EncryptionCipher.Decrypt(PlayerPrefs.GetString("svar.v7", null)));

        p.bulletInventory = new BulletInventoryCollection();
        p.Save();
        // An empty saved inventory is seeded again on load, giving Ids 3 to 6.
        Restart();
        Assert.Equal(new[] { 3, 4, 5, 6 }, GameSettings.preferences.bulletInventory.Items.Select(x => x.Id));
    }

    [Fact]
    public void TourUnlockPersistsUnderItsKey()
    {
        Assert.False(MCGIAPUtility.IsTourUnlocked(1));
        MCGIAPUtility.UnlockTour(1);
        MCGIAPUtility.UnlockTour(2);
        // Tour 1 is kept under the T02 key as the cipher of True; the next assert pins that
        // UnlockTour(2) leaves no T03 key.
        Assert.Equal("True", EncryptionCipher.Decrypt(PlayerPrefs.GetString("svar.iap.001-T02", null)));
        Assert.Null(PlayerPrefs.GetString("svar.iap.001-T03", null));

        Restart();
        Assert.True(MCGIAPUtility.IsTourUnlocked(1));
        Assert.False(MCGIAPUtility.IsTourUnlocked(2));
        // IAPTourUnlocked reads the same stored unlock as IsTourUnlocked.
        Assert.True(new IAPTourUnlocked(1).Value);
        Assert.False(new IAPTourUnlocked(0).Value);
    }
}
