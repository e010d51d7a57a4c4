/*
 * Keeps the player's saved settings and progress in memory and moves them to and from
 * QUARENEXPlayerPrefs under fourteen string keys, each value passed through EncryptionCipher.
 * Loading is lazy: the first getter call on any property runs load, which reads every key, ignores
 * read failures and fills each field from its text or a default. Setters only change memory, and
 * nothing is written until Save, which formats each value the way load parses it. Setters never
 * trigger load, so a value set before the first getter call is overwritten when load runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class AchievementAwarded
{
    public string Id;
    public double NextAvailable;
    public DateTime AchievedOn;
}

/// <summary>
/// One entry of the bullet inventory, saved as JSON under key_item9; load seeds Ids 3 to 6 with
/// Count 0 when the stored list is empty.
/// </summary>
[System.Serializable]
public class BulletInventory
{
    public int Id;
    public int Count;
}

public class UserPreferences
{
    /// <summary>
    /// Storage keys, one per saved value; load and Save must use the same key for the same value,
    /// and changing a key's text leaves data already stored under the old text unread.
    /// </summary>
    private const string key_item1 = "item1";
    private const string key_item2 = "item2";
    private const string key_item3 = "svar.v1";
    private const string key_item4 = "svar.v2";
    private const string key_item5 = "svar.v3";
    private const string key_item6 = "svar.v4";
    private const string key_item7 = "svar.v5";
    private const string key_item8 = "svar.v6";
    private const string key_item9 = "svar.v7";
    private const string key_item10 = "svar.v8";
    private const string key_item11 = "svar.v9";
    private const string key_item12 = "svar.v10";
    private const string key_item13 = "svar.v11";
    private const string key_item14 = "svar.v12";

    private bool _canVibrate;
    private int _skinIndex;
    private int _coins;
    private int _showAds;
    private int _helpLevel;
    private int _prizeLevel;
    private int _spinLevel;
    /// <summary>
    /// Set at the start of load and checked by every getter, so load runs at most once per
    /// instance.
    /// </summary>
    private bool isInitialized;

    private BulletInventoryCollection _bulletInventory = new BulletInventoryCollection();
    private Achievements _achievementsUnlocked = new Achievements();
    private bool _backgroundMusic = true;
    private bool _soundEffects = true;
    /// <summary>
    /// Replaced by load with the stored time or GameSettings.CurrentDateTime.
    /// </summary>
    private DateTime _nextPrizeOn = DateTime.Now;
    private DateTime _nextSpinOn = DateTime.Now;
    private List<int> _achievements = new List<int>();
    private TourCourseValueCollection _scoring = new TourCourseValueCollection();
    private List<string> _skins = new List<string>();
    private void load()
    {
        // Set before any parsing because load assigns and reads through the public properties
        // (coins, Scoring, bulletInventory), whose getters would otherwise call load again and
        // recurse without end.
        isInitialized = true;

        // Each raw value starts empty and stays empty when its key read or
        // EncryptionCipher.Decrypt throws, so every parse below also has to handle empty text.
        string item1 = string.Empty;
        string item2 = string.Empty;
        string item3 = string.Empty;
        string item4 = string.Empty;
        string item5 = string.Empty;
        string item6 = string.Empty;
        string item7 = string.Empty;
        string item8 = string.Empty;
        string item9 = string.Empty;
        string item10 = string.Empty;
        string item11 = string.Empty;
        string item12 = string.Empty;
        string item13 = string.Empty;
        string item14 = string.Empty;

        try
        {
            item1 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item1));
        }
        catch
        {
        }

        try
        {
            item2 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item2));
        }
        catch
        {
        }

        try
        {
            item3 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item3));
        }
        catch
        {
        }

        try
        {
            item4 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item4));
        }
        catch
        {
        }

        try
        {
            item5 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item5));
        }
        catch
        {
        }

        try
        {
            // Values 6 to 14 are trimmed as a whole; values 1, 2 and 4 trim each comma field
            // instead, and values 3 and 5 are used as read.
            item6 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item6)).Trim();
        }
        catch
        {
        }

        try
        {
            item7 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item7)).Trim();
        }
        catch
        {
        }

        try
        {
            item8 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item8)).Trim();
        }
        catch
        {
        }

        try
        {
            item9 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item9)).Trim();
        }
        catch
        {
        }

        try
        {
            item10 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item10)).Trim();
        }
        catch
        {
        }

        try
        {
            item11 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item11)).Trim();
        }
        catch
        {
        }

        try
        {
            item12 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item12)).Trim();
        }
        catch
        {
        }

        try
        {
            item13 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item13)).Trim();
        }
        catch
        {
        }

        try
        {
            item14 = EncryptionCipher.Decrypt(QUARENEXPlayerPrefs.GetString(key_item14)).Trim();
        }
        catch
        {
        }

        // Splits on commas, keeps only fields that parse as int, and takes the first as coins; for
        // example " 120,x,5" gives [120, 5] and coins 120, while empty text gives no ints and
        // coins keeps its current value.
        var temp = item1.Split(',').Select(x =>
        {
            int retVal = 0;
            if (int.TryParse(x.Trim(), out retVal))
                return retVal;
            else
                return new int?();

        }).Where(x => x.HasValue).Select(x => x.Value).ToList();

        if (temp.Count > 0)
        {
            coins = temp[0];
        }

        // load the achievements
        temp = item2.Split(',').Select(x =>
        {
            int retVal = 0;
            if (int.TryParse(x.Trim(), out retVal))
                return retVal;
            else
                return new int?();

        }).Where(x => x.HasValue).Select(x => x.Value).ToList();

        // The stored list replaces the current one only when at least one id parsed, so unreadable
        // text leaves the current list in place.
        if (temp.Count > 0)
        {
            _achievements = temp;
        }

        // load the scoring
        Scoring = new TourCourseValueCollection(item3);

        temp = item4.Split(',').Select(x =>
        {
            int retVal = 0;
            if (int.TryParse(x.Trim(), out retVal))
                return retVal;
            else
                return new int?();

        }).Where(x => x.HasValue).Select(x => x.Value).ToList();

        if (temp.Count > 0)
        {
            // Only the first integer field is used; Save writes showAds as a single number.
            showAds = temp[0];
        }

        // Kept as plain strings with no filtering, so empty text yields a one-element list holding
        // an empty string.
        skins = item5.Split(',').ToList();

        if (!int.TryParse(item6, out _helpLevel))
            _helpLevel = 0;

        // Stored as "level,date": the level comes from the first field and the date from the
        // second, and each falls back to 0 or GameSettings.CurrentDateTime when missing or
        // unparsable.
        var prizeInfo = item7.Split(',').ToList();
        if (prizeInfo.Count > 0)
        {
            if (!int.TryParse(prizeInfo[0], out _prizeLevel))
                _prizeLevel = 0;
        }
        else
        {
            _prizeLevel = 0;
        }
        if (prizeInfo.Count > 1)
        {
            if (!DateTime.TryParse(prizeInfo[1], out _nextPrizeOn))
                _nextPrizeOn = GameSettings.CurrentDateTime;
        }
        else
        {
            _nextPrizeOn = GameSettings.CurrentDateTime;
        }

        // Spin data uses the same "level,date" layout and fallbacks as the prize data, read from
        // key_item14.
        var spinInfo = item14.Split(',').ToList();
        if (spinInfo.Count > 0)
        {
            if (!int.TryParse(spinInfo[0], out _spinLevel))
                _spinLevel = 0;
        }
        else
        {
            _spinLevel = 0;
        }
        if (spinInfo.Count > 1)
        {
            if (!DateTime.TryParse(spinInfo[1], out _nextSpinOn))
                _nextSpinOn = GameSettings.CurrentDateTime;
        }
        else
        {
            _nextSpinOn = GameSettings.CurrentDateTime;
        }

        if (!int.TryParse(item8, out _skinIndex))
            _skinIndex = 0;

        try
        {
            // A null result and an exception both fall back to an empty collection, so Items can
            // be used below.
            bulletInventory = JsonUtility.FromJson<BulletInventoryCollection>(item9);
            if (bulletInventory == null)
                bulletInventory = new BulletInventoryCollection();
        }
        catch
        {
            bulletInventory = new BulletInventoryCollection();
        }

        // An empty inventory, as on a first run or with unreadable data, starts with these four
        // entries.
        if (bulletInventory.Items.Count == 0)
        {
            bulletInventory.Items.AddRange(new List<BulletInventory>()
        {
            new BulletInventory() { Id = 3, Count = 0 },
            new BulletInventory() { Id = 4, Count = 0 },
            new BulletInventory() { Id = 5, Count = 0 },
            new BulletInventory() { Id = 6, Count = 0 },
        });
        }

        try
        {
            // Same null-or-exception fallback as the bullet inventory.
            achievementsUnlocked = JsonUtility.FromJson<Achievements>(item10);
            if (achievementsUnlocked == null)
                achievementsUnlocked = new Achievements();
        }
        catch
        {
            achievementsUnlocked = new Achievements();
        }

        // finally get the remaining fields
        bool isOn = false;
        if (!bool.TryParse(item11, out isOn))
            isOn = false;
        canVibrate = isOn;
        isOn = false;
        if (!bool.TryParse(item12, out isOn))
            isOn = true;
        backgroundMusic = isOn;
        isOn = false;
        if (!bool.TryParse(item13, out isOn))
            isOn = true;
        soundEffects = isOn;
    }

    /// <summary>
    /// Like every public property here, the getter loads stored data on first use while the setter
    /// only changes memory.
    /// </summary>
    public BulletInventoryCollection bulletInventory
    {
        get
        {
            if (!isInitialized)
                load();
            return _bulletInventory;
        }
        set
        {
            _bulletInventory = value;
        }
    }

    public Achievements achievementsUnlocked
    {
        get
        {
            if (!isInitialized)
                load();
            return _achievementsUnlocked;
        }
        set
        {
            _achievementsUnlocked = value;
        }
    }
    public bool canVibrate
    {
        get
        {
            if (!isInitialized)
                load();
            return _canVibrate;
        }
        set
        {
            _canVibrate = value;
        }
    }
    public bool backgroundMusic
    {
        get
        {
            if (!isInitialized)
                load();
            return _backgroundMusic;
        }
        set
        {
            _backgroundMusic = value;
        }
    }
    public bool soundEffects
    {
        get
        {
            if (!isInitialized)
                load();
            return _soundEffects;
        }
        set
        {
            _soundEffects = value;
        }
    }
    public int skinIndex
    {
        get
        {
            if (!isInitialized)
                load();
            return _skinIndex;
        }
        set
        {
            _skinIndex = value;
        }
    }

    public int coins
    {
        get
        {
            if (!isInitialized)
                load();
            return _coins;
        }
        set
        {
            _coins = value;
        }
    }

    public int showAds
    {
        get
        {
            if (!isInitialized)
                load();
            return _showAds;
        }
        set
        {
            _showAds = value;
        }
    }

    public int helpLevel
    {
        get
        {
            if (!isInitialized)
                load();
            return _helpLevel;
        }
        set
        {
            _helpLevel = value;
        }
    }

    public int prizeLevel
    {
        get
        {
            if (!isInitialized)
                load();
            return _prizeLevel;
        }
        set
        {
            _prizeLevel = value;
        }
    }

    public DateTime nextPrizeOn
    {
        get
        {
            if (!isInitialized)
                load();
            return _nextPrizeOn;
        }
        set
        {
            _nextPrizeOn = value;
        }
    }

    public int spinLevel
    {
        get
        {
            if (!isInitialized)
                load();
            return _spinLevel;
        }
        set
        {
            _spinLevel = value;
        }
    }

    public DateTime nextSpinOn
    {
        get
        {
            if (!isInitialized)
                load();
            return _nextSpinOn;
        }
        set
        {
            _nextSpinOn = value;
        }
    }

    public List<int> achievements
    {
        get
        {
            if (!isInitialized)
                load();
            return _achievements;
        }
        set
        {
            _achievements = value;
        }
    }

    public TourCourseValueCollection Scoring
    {
        get
        {
            if (!isInitialized)
                load();
            return _scoring;
        }
        private set
        {
            _scoring = value;
        }
    }

    /// <summary>
    /// Uses the private setter, which neither loads nor saves: call Save to persist the empty
    /// collection, and if load has not yet run, the next getter call reloads the stored scoring
    /// over it.
    /// </summary>
    public void ResetScoring()
    {
        Scoring = new TourCourseValueCollection();
    }

    /// <summary>
    /// Reads every value through its getter, so calling Save before anything else loads the stored
    /// values and writes them back. QUARENEXPlayerPrefs.Save runs last, after all fourteen keys are
    /// set.
    /// </summary>
    public void Save()
    {
        // A one-element join, so item1 is just the coin count as text, which load reads back as
        // the first comma field.
        string item1 = string.Join(",", new string[] { coins.ToString() });
        QUARENEXPlayerPrefs.SetString(key_item1, EncryptionCipher.Encrypt(item1));
        // Ids joined with commas, so [3, 7] becomes "3,7"; an empty list writes empty text, which
        // load treats as no ids.
        string item2 = string.Join(",", achievements.Select(x => x.ToString()).ToArray());
        QUARENEXPlayerPrefs.SetString(key_item2, EncryptionCipher.Encrypt(item2));
        QUARENEXPlayerPrefs.SetString(key_item3, EncryptionCipher.Encrypt(Scoring.ToString()));
        QUARENEXPlayerPrefs.SetString(key_item4, EncryptionCipher.Encrypt(showAds.ToString()));
        QUARENEXPlayerPrefs.SetString(key_item5, EncryptionCipher.Encrypt(string.Join(",", skins.ToArray())));
        QUARENEXPlayerPrefs.SetString(key_item6, EncryptionCipher.Encrypt(helpLevel.ToString()));
        // Written as "level,date" to match the split in load; the date uses DateTime's default
        // text form and load reads it back with DateTime.TryParse.
        QUARENEXPlayerPrefs.SetString(key_item7, EncryptionCipher.Encrypt(string.Format("{0},{1}", prizeLevel, nextPrizeOn)));
        QUARENEXPlayerPrefs.SetString(key_item8, EncryptionCipher.Encrypt(string.Format("{0}", skinIndex)));
        // Serialized with JsonUtility so load can rebuild it with FromJson.
        QUARENEXPlayerPrefs.SetString(key_item9, EncryptionCipher.Encrypt(JsonUtility.ToJson(bulletInventory)));
        QUARENEXPlayerPrefs.SetString(key_item10, EncryptionCipher.Encrypt(JsonUtility.ToJson(achievementsUnlocked)));
        QUARENEXPlayerPrefs.SetString(key_item11, EncryptionCipher.Encrypt(canVibrate.ToString()));
        QUARENEXPlayerPrefs.SetString(key_item12, EncryptionCipher.Encrypt(backgroundMusic.ToString()));
        QUARENEXPlayerPrefs.SetString(key_item13, EncryptionCipher.Encrypt(soundEffects.ToString()));
        // The spin pair is written under the last key but uses the same layout as the prize pair.
        QUARENEXPlayerPrefs.SetString(key_item14, EncryptionCipher.Encrypt(string.Format("{0},{1}", spinLevel, nextSpinOn)));
        QUARENEXPlayerPrefs.Save();
    }

    /// <summary>
    /// Read and written as a comma-joined list under key_item5.
    /// </summary>
    public List<string> skins
    {
        get
        {
            if (!isInitialized)
                load();
            return _skins;
        }
        set
        {
            _skins = value;
        }
    }
}
