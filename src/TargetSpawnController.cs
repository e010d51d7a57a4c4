/*
 * Runs the target shooting round. On a timer it spawns a weighted random target prefab on a random
 * spawn location at a random speed, and every difficultySpeed seconds it shortens the spawn
 * interval and raises speeds. Targets report escapes through Strike and hits through CollectItem,
 * and the score is the count of distinct collected ids. At three strikes GameOver shows the panel,
 * hides the fire button and destroys the live targets; ResetGame restores the starting values
 * captured in Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A path for targets, which usually travel from start to end and sometimes the reverse.
/// </summary>
[System.Serializable]
public class SpawnLocation
{
    public Transform start;
    public Transform end;
}

public class TargetSpawnController : QUARENEXBaseMonoBehaviour<TargetSpawnController>
{
    public List<GameObject> targetPrefabs;
    private float elaspedTime = 5;
    private float elaspedTimeDifficulty = 0;
    private List<Guid> _itemsCollected = new List<Guid>();

    public List<SpawnLocation> spawnLocations;

    public float minRate = 1.0f;
    public float maxRate = 5.0f;
    public float minSpeed = 5.0f;
    public float maxSpeed = 12.0f;
    public float difficultySpeed = 15.0f;

    private float minRate_Orig = 1.0f;
    private float maxRate_Orig = 5.0f;
    private float minSpeed_Orig = 5.0f;
    private float maxSpeed_Orig = 12.0f;

    private float rate = 0;

    public Image x1;
    public Image x2;
    public Image x3;
    public GameObject fireButton;
    public GameObject gameOverPanel;
    public Text scoreText;

    private int _strikes = 0;
    /// <summary>
    /// Spawn lookup table filled in Start: each prefab index is repeated by its weight, so a
    /// uniform pick from it favours some prefabs.
    /// </summary>
    private int[] indexes = new int[0];

    public int Score
    {
        get { return this._itemsCollected.Count; }
    }

    public int Strike
    {
        get
        {
            return this._strikes;
        }
        // Clamped to 0–3. A value of 3 ends the game before any marker is updated, while 1 and 2
        // show that many strike markers.
        set
        {
            _strikes = value;

            if (_strikes > 3)
            {
                _strikes = 3;
            }

            if (_strikes < 0)
            {
                _strikes = 0;
            }

            if(_strikes > 2)
            {
                GameOver();
                return;
            }

            if (_strikes > 1)
            {
                x1.gameObject.SetActive(true);
                x2.gameObject.SetActive(true);
                x3.gameObject.SetActive(false);
            }
            else if (this._strikes > 0)
            {
                x1.gameObject.SetActive(true);
                x2.gameObject.SetActive(false);
                x3.gameObject.SetActive(false);
            }
            else
            {
                x1.gameObject.SetActive(false);
                x2.gameObject.SetActive(false);
                x3.gameObject.SetActive(false);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        
        this.minRate_Orig = minRate;
        this.maxRate_Orig = maxRate;
        this.minSpeed_Orig = minSpeed;
        this.maxSpeed_Orig = maxSpeed;

        var indexes = new List<int>();
        var maxCollectionCount = 10;
        var collectionWeight = 1.0f;

        for (var i = 0; i < this.targetPrefabs.Count; i++)
        {
            // The weight drops by 2 after each prefab, so counts are ceil(10 × 1.0) = 10 for index
            // 0, then ceil(10 × -1.0) = -10, raised to 2, for each later one; with three prefabs
            // the table holds ten 0s, two 1s and two 2s.
            var collectionCount = Convert.ToInt32(Math.Ceiling(maxCollectionCount * collectionWeight));

            if (collectionCount < 2)
            {
                collectionCount = 2;
            }

            for (var x = 0; x < collectionCount; x++)
            {
                indexes.Add(i);
            }

            collectionWeight -= 2.0f;
        }

        this.indexes = indexes.ToArray();
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        this.ResetGame();
    }

    public void CollectItem(Guid id)
    {
        if (!this._itemsCollected.Contains(id))
        {
            this._itemsCollected.Add(id);
        }
    }

    public void ResetGame()
    {
        minRate = this.minRate_Orig;
        maxRate = this.maxRate_Orig;
        minSpeed = this.minSpeed_Orig;
        maxSpeed = this.maxSpeed_Orig;

        this._itemsCollected = new List<Guid>();
        this.Strike = 0;
        this.fireButton.SetActive(true);
        this.gameOverPanel.SetActive(false);

        // The first interval is fixed at 1.5 s and elapsed time starts equal to it, so a target
        // spawns on the first frame after reset in which any time has passed.
        this.rate = 1.5f;
        this.elaspedTime = this.rate;
    }

    private void GameOver()
    {
        x1.gameObject.SetActive(true);
        x2.gameObject.SetActive(true);
        x3.gameObject.SetActive(true);

        this.gameOverPanel.SetActive(true);
        this.fireButton.SetActive(false);

        // Destroys the parent of each live target, the object that BonusPlayTarget moves.
        BonusPlayTarget.Instances.ToList().ForEach(x => Destroy(x.gameObject.GetParent()));
    }

    public void EndGame()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
        SceneManager.LoadSceneAsync("StartGame");
    }

    // Update is called once per frame
    void Update()
    {
        this.scoreText.text = this._itemsCollected.Count.ToString();

        // While the game-over panel is shown, only the score text updates; the spawn and
        // difficulty timers stop.
        if (this.gameOverPanel.activeInHierarchy)
        {
            return;
        }

        this.elaspedTime += Time.deltaTime;
        this.elaspedTimeDifficulty += Time.deltaTime;

        // increase difficulty
        if (this.elaspedTimeDifficulty > this.difficultySpeed)
        {
            this.elaspedTimeDifficulty = 0;
            // Rates shrink 2% each time, minRate down to 0.8 and maxRate down to 2; speeds grow
            // 2% each time.
            minRate = minRate * 0.98f;
            maxRate = maxRate * 0.98f;

            if (minRate < 0.8f)
            {
                minRate = 0.8f;
            }

            if (maxRate < 2f)
            {
                maxRate = 2f;
            }

            // Speeds have no cap: after 10 steps maxSpeed is about 12 × 1.02^10 ≈ 14.6.
            minSpeed = minSpeed * 1.02f;
            maxSpeed = maxSpeed * 1.02f;
        }

        // spawn enemy
        if (this.elaspedTime > this.rate)
        {
            this.rate = UnityEngine.Random.Range(this.minRate, this.maxRate);

            this.elaspedTime = 0;
            // Ordering by a fresh Guid per element shuffles the list, so the first element is a
            // random pick; the weighted index table is sampled the same way.
            var location = this.spawnLocations.OrderBy(x => Guid.NewGuid()).FirstOrDefault();
            var prefab = this.targetPrefabs[this.indexes.OrderBy(x => Guid.NewGuid()).FirstOrDefault()];
            var startLocation = location.start;
            var endLocation = location.end;

            // The integer Range(1, 30) yields 1 to 29, and 9 of those are multiples of 3, so about
            // 31% of targets travel from end to start.
            if (UnityEngine.Random.Range(1, 30) % 3 == 0)
            {
                startLocation = location.end;
                endLocation = location.start;
            }

            var target = Instantiate(prefab, startLocation.position, startLocation.rotation);
            var speed = UnityEngine.Random.Range(this.minSpeed, this.maxSpeed);

            target.GetComponentInChildren<BonusPlayTarget>().endlocation = endLocation.position;
            target.GetComponentInChildren<BonusPlayTarget>().speed = speed;
        }
    }
}
