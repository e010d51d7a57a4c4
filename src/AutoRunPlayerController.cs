/*
 * Replays recorded moves for one cannon player. Start removes the child cameras and the Cannon's
 * InputController, finds the GameController and loads the move list for tourIndex, courseIndex,
 * hole and playerNumber. Update then starts processNextMove and executeCurrentMove by name.
 * processNextMove pops the next entry from the front of playerData once the current one's wait has
 * passed. executeCurrentMove acts out that entry by firing, applying spin or tweening the player
 * and barrel toward the recorded pose, and the two methods share currentMove and elaspedTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AutoRunPlayerController : MonoBehaviour {
    public string DirectoryPath = string.Empty;
    public int hole = 1;
    public int playerNumber = 1;
    public int tourIndex;
    public int courseIndex;
    private GameController gameController;

    public List<NetworkObjectData> playerData;
    private CannonPlayerState currentCannonPlayer;
    /// <summary>
    /// Seconds counted since currentMove was taken. float.MaxValue marks that a bullet was in
    /// flight, so the next move is taken at once and its pose is snapped rather than tweened.
    /// </summary>
    private float elaspedTime;
    public NetworkObjectData currentMove;
    /// <summary>
    /// Set once Fire is called for the current move and cleared when a move without fire is
    /// current, so a fire move fires once; isSpin does the same for spin.
    /// </summary>
    private bool isFiring;
    private bool isSpin;

    private class NetworkObjectDataCollection {
        public List<NetworkObjectData> data = new List<NetworkObjectData>();
    }

    private void Start() {
        var cameras = Extensions.getAllChildrenByTag(transform, "MainCamera");
        cameras.ForEach(x => Destroy(x.gameObject));
        Destroy(transform.Find("Cannon").GetComponent<InputController>());

        var findGameController = GameObject.Find("GameController");
        if (findGameController != null)
            gameController = GameObject.Find("GameController").GetComponent<GameController>();

        loadDataFromFile();
        currentCannonPlayer = GetComponent<CannonPlayerState>();
    }

    private void loadDataFromFile() {
        currentMove = null;
        var fileData = PlayerAutoRunMoves.GetFileData(tourIndex, courseIndex, hole, playerNumber);
        // When no data comes back, playerData keeps whatever list it already held.
        if (!string.IsNullOrEmpty(fileData)) {
            // JsonUtility needs an object at the top level, so the stored array is wrapped as the
            // data field that NetworkObjectDataCollection declares.
            var fileDataWrapper = JsonUtility.FromJson<NetworkObjectDataCollection>(string.Format("{{ \"data\": {0} }}", fileData));
            playerData = fileDataWrapper != null ? fileDataWrapper.data : new List<NetworkObjectData>();
            return;
        }
    }

    private void Update() {
        if (gameController == null)
            return;

        if (currentCannonPlayer != null) {
            // Moves are driven only while getTotalHoleElaspedTime returns null.
            if (currentCannonPlayer.getTotalHoleElaspedTime() == null) {
                var bullet = currentCannonPlayer.GetCannonFireController().GetBullet();
                // While a bullet exists only the current move is acted on, so a spin step can
                // still reach it. The sentinel makes the move after the shot start without
                // waiting.
                if (bullet != null) {
                    StartCoroutine("executeCurrentMove");
                    elaspedTime = float.MaxValue;
                } else {
                    StartCoroutine("processNextMove");
                    StartCoroutine("executeCurrentMove");
                }
            }
        }
    }

    private void processNextMove() {
        if (playerData == null || playerData.Count == 0)
            return;

        // The sentinel is never incremented, which also keeps the wait check below false.
        if (elaspedTime != float.MaxValue)
            elaspedTime += Extensions.deltaTimeScaled();

        // Holds the current move until its waitMilliseconds, in seconds, no longer exceeds the
        // counted time; with no current move the first entry is taken at once.
        if (currentMove != null && currentMove.waitMilliseconds / 1000 > elaspedTime)
            return;

        currentMove = playerData[0];
        playerData.RemoveAt(0);

        if (currentMove.holeComplete)
            currentCannonPlayer.isHoleComplete = true;
        else if (currentMove.fire) {
            // If the next fire is from another position, entries up to the last one still at this
            // position are dropped when that entry precedes that fire. Removal starts after a spin
            // step, or at the start if there is none; a spin after that entry drops nothing.
            var findFireMoveIndex = playerData.FindIndex(x => x.fire);
            if (findFireMoveIndex > -1 && new Vector3(playerData[findFireMoveIndex].root_position_x, playerData[findFireMoveIndex].root_position_y, playerData[findFireMoveIndex].root_position_z) != new Vector3(currentMove.root_position_x, currentMove.root_position_y, currentMove.root_position_z)) {
                var spinMove = playerData.FindIndex(x => x.spin);
                if (spinMove > findFireMoveIndex)
                    spinMove = -1;

                // Positions match after each axis is rounded to whole units by ToString("00"), so
                // 11.6 and 12.4 both read as "12".
                var findEndIndex = playerData.FindLastIndex(x => x.root_position_x.ToString("00") == currentMove.root_position_x.ToString("00") && x.root_position_y.ToString("00") == currentMove.root_position_y.ToString("00") && x.root_position_z.ToString("00") == currentMove.root_position_z.ToString("00"));
                // Example: fire at 5, spin at 2 and last same-position entry at 4 removes indices
                // 3 and 4; with no earlier spin, spinMove is -1 and indices 0 to 4 go.
                if (findEndIndex < findFireMoveIndex && findEndIndex > spinMove)
                    playerData.RemoveRange(spinMove + 1, findEndIndex - spinMove);
            }
        }

        // After a shot, the new move's wait is cleared and the player and barrel jump straight to
        // its pose.
        if (elaspedTime == float.MaxValue) {
            currentMove.waitMilliseconds = 0;
            var playerPosition = new Vector3(currentMove.root_position_x, currentMove.root_position_y, currentMove.root_position_z);
            var playerRotation = new Vector3(currentMove.root_rotation_x, currentMove.root_rotation_y, currentMove.root_rotation_z);
            var playerCannonRotation = new Vector3(currentMove.cannon_rotation_x, currentMove.cannon_rotation_y, currentMove.cannon_rotation_z);

            var player = currentCannonPlayer.gameObject;
            var playerCannon = currentCannonPlayer.GetCannonBody();
            player.transform.position = playerPosition;
            player.transform.rotation = Quaternion.Euler(playerRotation);
            playerCannon.transform.rotation = Quaternion.Euler(playerCannonRotation);
        }

        elaspedTime = 0f;
    }

    private void executeCurrentMove() {
        if (playerData == null || playerData.Count == 0)
            return;

        if (currentMove == null || currentCannonPlayer == null)
            return;

        if (!currentMove.fire)
            isFiring = false;

        if (!currentMove.spin)
            isSpin = false;

        var player = currentCannonPlayer.gameObject;
        var playerCannon = currentCannonPlayer.GetCannonBody();

        var playerPosition = new Vector3(currentMove.root_position_x, currentMove.root_position_y, currentMove.root_position_z);
        var playerRotation = new Vector3(currentMove.root_rotation_x, currentMove.root_rotation_y, currentMove.root_rotation_z);
        var playerCannonRotation = new Vector3(currentMove.cannon_rotation_x, currentMove.cannon_rotation_y, currentMove.cannon_rotation_z);

        var fireController = currentCannonPlayer.GetCannonFireController();
        // The exact pose is set before firing so the shot leaves from the recorded position and
        // aim, and the return skips the tween.
        if (currentMove.fire && !isFiring) {
            player.transform.position = playerPosition;
            player.transform.rotation = Quaternion.Euler(playerRotation);
            playerCannon.transform.rotation = Quaternion.Euler(playerCannonRotation);

            isFiring = true;
            fireController.Fire(currentMove.fire_power, currentMove.fire_accurracy, currentMove.fire_torque, currentMove.fire_turn, fireController.waitForFire, currentMove.currentBullet);
            return;
        }
        // Spin applies only once a bullet exists; until then isSpin stays false, so later calls
        // retry.
        if (currentMove.spin && !isSpin) {
            var bullet = fireController.GetBullet();
            if (bullet != null) {
                isSpin = true;
                var fireBehaviour = bullet.gameObject.GetComponent<FireController>();
                if (fireBehaviour != null) {
                    // Remaining wait in milliseconds, for example a 1500 wait with 0.5 s elapsed
                    // gives 1000.
                    var diffTime = currentMove.waitMilliseconds - Convert.ToDouble(elaspedTime) * 1000;
                    fireBehaviour.setSpinData(new Vector2(currentMove.spin_x, currentMove.spin_y), currentMove.spin_magnitude, currentMove.spin_speed, diffTime);
                }
            }
            return;
        }

        var rigidBody = currentCannonPlayer.gameObject.GetComponent<Rigidbody>();

        if (player == null || playerCannon == null || rigidBody == null)
            return;

        // Kinematic stops physics forces from moving the body while iTween drives its transform.
        if (rigidBody.isKinematic == false)
            rigidBody.isKinematic = true;

        // The tween spans the move's wait in seconds, so the player arrives as the next move falls
        // due.
        var iTweenTime = float.Parse((currentMove.waitMilliseconds / 1000).ToString());

        iTween.MoveTo(player, playerPosition, iTweenTime);
        iTween.RotateTo(player, playerRotation, iTweenTime);
        iTween.RotateTo(playerCannon, playerCannonRotation, iTweenTime);
    }
}
