using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs a hole of the Course scene (on the object named "GameController"): puts the hole from
/// GameSettings.currentHolePrefabs in place with one player (or LocalMultiplayerCount players, who
/// take turns) at its tee, shows queued achievements, scores a holed-out player and, once every
/// player is done, goes on to the next hole or back to StartGame.
/// </summary>
public class GameController : QUARENEXBaseMonoBehaviour<GameController>
{
    public GameObject playerPrefab;
    public List<BulletData> bulletPrefabs = new List<BulletData>();

    /// <summary>
    /// 1-based: bulletPrefabs[CurrentBullet - 1] is the bullet fired.
    /// </summary>
    public int CurrentBullet = 1;
    public List<CannonSkinData> barrelMaterials = new List<CannonSkinData>();
    public GameObject CannonWaterEffect;
    public GameObject ControlsContainer;
    public GameObject looseCannonPanel;
    public Text looseCannonYardCalculation;
    public TextController textController;
    public CameraResumeShot resumeShotCamera;
    public AudioSource clickSound;

    /// <summary>
    /// Seconds the finished hole stays on screen before the next one loads.
    /// </summary>
    public float holeOverWaitSeconds = 3f;

    private HoleController hole;
    private int holeIndex;
    private StartHoleCamera holeCamera;
    private List<CannonPlayerState> players = new List<CannonPlayerState>();
    private int currentPlayer;
    private float holeOverElapsedTime;
    private bool leavingHole;

    void Start()
    {
        // Practice and the tutorial hand over a one-hole list (TourController.practiceCourse keeps
        // only the chosen hole while currentHoleNumber still names it); a course lists every hole.
        var holes = GameSettings.currentHolePrefabs;
        holeIndex = holes.Count == 1 ? 0 : GameSettings.currentHoleNumber - 1;
        var placed = Instantiate(holes[holeIndex]).gameObject;
        placed.SetActive(true);
        hole = placed.GetComponentInChildren<HoleController>();
        // The hole's intro camera starts with it; a touch on its prompt ends it (UIInputController).
        holeCamera = placed.GetComponentInChildren<StartHoleCamera>();

        int count = GameSettings.LocalMultiplayerCount > 1 ? GameSettings.LocalMultiplayerCount : 1;
        for (int i = 0; i < count; i++)
        {
            var player = Instantiate(playerPrefab, hole.tee.position, hole.tee.rotation);
            player.SetActive(true);
            // A prize skin chosen earlier goes on every cannon put in place.
            var materials = player.GetComponent<CannonMaterialController>();
            if (materials != null)
            {
                materials.SetMaterial(GameSettings.CannonBarrelMaterial, GameSettings.CannonWheelMaterial);
            }
            // In a race the players after the first (the live one) replay recorded moves.
            if (GameSettings.isRace && i > 0)
            {
                var autoRun = player.AddComponent<AutoRunPlayerController>();
                autoRun.tourIndex = GameSettings.tourIndex;
                autoRun.courseIndex = GameSettings.courseIndex;
                autoRun.hole = GameSettings.currentHoleNumber;
                autoRun.playerNumber = i + 1;
            }
            players.Add(player.GetComponent<CannonPlayerState>());
        }
        SetTurn(0);
    }

    void Update()
    {
        var current = GetCannonPlayerState();
        if (current == null)
        {
            return;
        }
        GameSettings.CurrentCannonLocation = current.transform.position;

        // AchievementController shows the first queued award and clears isDialogOpen when it is
        // dismissed, so the awards come one at a time.
        if (hole.AchievementsToRun.Count > 0 && !GameSettings.isDialogOpen)
        {
            GameSettings.isDialogOpen = true;
            SceneManager.LoadScene("AwardAchievement", LoadSceneMode.Additive);
        }

        if (isHoleComplete && !leavingHole)
        {
            holeOverElapsedTime += Time.deltaTime;
            if (holeOverElapsedTime >= holeOverWaitSeconds && hole.AchievementsToRun.Count == 0 && !GameSettings.isDialogOpen)
            {
                leavingHole = true;
                if (holeIndex + 1 < GameSettings.currentHolePrefabs.Count)
                {
                    GameSettings.currentHoleNumber++;
                    SceneManager.LoadScene("Course", LoadSceneMode.Single);
                }
                else
                {
                    GameSettings.isCourseComplete = true;
                    SceneManager.LoadScene("StartGame", LoadSceneMode.Single);
                }
            }
        }
    }

    /// <summary>
    /// The cannon reached the hole. In campaign mode the first player's (the device owner's)
    /// strokes and time for the hole are added to the saved course score.
    /// </summary>
    public void HoleOver(GameObject player)
    {
        var state = player.GetPlayerState();
        if (state == null || state.isHoleComplete)
        {
            return;
        }

        state.isHoleComplete = true;
        if (GameSettings.isCampaignMode && players.IndexOf(state) == 0)
        {
            int coursePar = GameSettings.currentHolePrefabs.Sum(x => x.par);
            GameSettings.preferences.Scoring.AddScore(GameSettings.tourIndex, GameSettings.courseIndex, coursePar, GameSettings.currentHoleNumber, state.Stroke, state.getTotalHoleElaspedTime().Value);
            GameSettings.preferences.Save();
        }

        var music = GameMusicController.Instance;
        if (music != null)
        {
            music.PlayHoleComplete();
        }

        if (state == GetCannonPlayerState() && !state.isFiring() && !isHoleComplete)
        {
            NextTurn();
        }
    }

    /// <summary>
    /// Every player has holed out, but for race opponents that have no recorded moves for the
    /// hole and so never play it.
    /// </summary>
    public bool isHoleComplete
    {
        get
        {
            return players.Count > 0 && players.All(x =>
            {
                var autoRun = x.GetComponent<AutoRunPlayerController>();
                return x.isHoleComplete || autoRun != null && autoRun.playerData == null;
            });
        }
    }

    /// <summary>
    /// From the cannon once its shot is over: the current player's shot passes the turn.
    /// </summary>
    internal void ShotOver(CannonPlayerState player)
    {
        if (player == GetCannonPlayerState())
        {
            NextTurn();
        }
    }

    private void NextTurn()
    {
        for (int i = 1; i <= players.Count; i++)
        {
            int next = (currentPlayer + i) % players.Count;
            // A race opponent replays on its own and never takes the live player's turn.
            if (!players[next].isHoleComplete && players[next].GetComponent<AutoRunPlayerController>() == null)
            {
                SetTurn(next);
                return;
            }
        }
    }

    /// <summary>
    /// Only the current player's camera is on (unless the shot camera still has the view: a new
    /// player's camera then stays off and the shot camera comes back to it), and the stroke text
    /// shows that player's strokes.
    /// </summary>
    private void SetTurn(int index)
    {
        bool passed = index != currentPlayer;
        currentPlayer = index;
        for (int i = 0; i < players.Count; i++)
        {
            var playerCamera = players[i].GetCannonFireController().cannonCamera;
            if (playerCamera != null)
            {
                playerCamera.SetActive(i == index);
            }
        }

        var mainCamera = getMainCamera();
        if (mainCamera != null && (resumeShotCamera == null || !resumeShotCamera.gameObject.activeInHierarchy))
        {
            mainCamera.EnableCamera();
        }
        else if (mainCamera != null && passed)
        {
            mainCamera.DisableCamera(false);
            resumeShotCamera.SetMainCamera(mainCamera, null);
        }

        if (textController != null)
        {
            textController.SetStroke(players[index].Stroke);
        }
    }

    public CannonPlayerState GetCannonPlayerState()
    {
        return players.Count > 0 ? players[currentPlayer] : null;
    }

    public GameObject GetCurrentCannonPlayer()
    {
        var state = GetCannonPlayerState();
        return state != null ? state.gameObject : null;
    }

    /// <summary>
    /// The current player's bullet in flight, or null.
    /// </summary>
    public BulletData GetCurrentShotBullet()
    {
        var state = GetCannonPlayerState();
        var bullet = state != null ? state.GetCannonFireController().GetBullet() : null;
        return bullet != null ? bullet.GetComponent<BulletData>() : null;
    }

    public MainCameraController getMainCamera()
    {
        var state = GetCannonPlayerState();
        var playerCamera = state != null ? state.GetCannonFireController().cannonCamera : null;
        return playerCamera != null ? playerCamera.GetComponent<MainCameraController>() : null;
    }

    /// <summary>
    /// Yards (1.0936 per metre, as CannonCollisonController counts them) from the current cannon
    /// to the pin.
    /// </summary>
    public float GetDistanceToPin()
    {
        return Vector3.Distance(GameSettings.CurrentCannonLocation, GetHolePinPosition()) * 1.0936f;
    }

    public HoleController GetHole()
    {
        return hole;
    }

    public Vector3 GetHolePinPosition()
    {
        return hole.pin.position;
    }

    public bool IsHoleCameraActive()
    {
        return holeCamera != null && holeCamera.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// The current player's shot is under way: from the fire press until the bullet is over.
    /// </summary>
    public bool IsShooting()
    {
        var state = GetCannonPlayerState();
        return state != null && state.isFiring();
    }

    /// <summary>
    /// Picks the game up again after a scene shown over it: the current player's turn is set
    /// again.
    /// </summary>
    public void OnSceneChangeContinue()
    {
        SetTurn(currentPlayer);
    }

    public void playClick()
    {
        if (clickSound != null && !GameSettings.MuteSoundEffects)
        {
            clickSound.Play();
        }
    }
}
