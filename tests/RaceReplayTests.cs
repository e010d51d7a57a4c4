/*
 * Checks how AutoRunPlayerController opponents in a four-player race replay recorded
 * NetworkObjectData moves. Each move is held for its waitMilliseconds. A fire move shoots with the
 * recorded bullet, power, position and rotation, and a spin bends the flight. The live player's
 * turn, strokes and camera are not touched. StartRace sets the race settings before loading the
 * Course scene and can delay each launch through waitForFire. The tests either replay hole 1's
 * recordings or, on hole 2 where there are none, hand an opponent a move list directly. The last
 * test checks how PlayerAutoRunMoves.GetFileData chooses among recordings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceReplayTests : GameTest
{
    // A race ("vs": four players) on the first course's given hole. The replay reads a spin move
    // only while the fire move's launch is still waiting, so the cannons wait before they fire.
    private static GameController StartRace(int hole, float waitForFire)
    {
        GameSettings.isRace = true;
        GameSettings.LocalMultiplayerCount = 4;
        GameSettings.currentHoleNumber = hole;
        // The scene builder sets waitForFire on the player prefab, so every cannon spawned from it
        // waits that long before launching.
        Host.RegisterScene("Course", () => CourseScene.Build().playerPrefab.GetComponent<CannonFireController>().waitForFire = waitForFire);
        Host.LoadFirstScene("Course");
        Host.RunFrames(1);
        return GameController.Instance;
    }

    private static AutoRunPlayerController Opponent(int playerNumber)
    {
        // Finds an opponent by tag and player number. Single fails the test if no player, or more
        // than one, has that number.
        return GameObject.FindGameObjectsWithTag("Player").Select(x => x.GetComponent<AutoRunPlayerController>()).Single(x => x != null && x.playerNumber == playerNumber);
    }

    // Runs frames until the condition holds; returns the time it came true.
    private static float RunUntil(Func<bool> condition)
    {
        // Runs at most 1800 frames. The assertion fails the test if the condition never came true,
        // and Time.time is then the game time at which it did.
        for (int i = 0; i < 60 * 30 && !condition(); i++)
        {
            Host.RunFrames(1);
        }
        Assert.True(condition());
        return Time.time;
    }

    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
    }

    [Fact]
    public void OpponentReplaysItsRecordingOfTheHole()
    {
        StartGameScene.Register();
        GameSettings.currentHolePrefabs = CourseScene.Holes(2);
        var game = StartRace(1, 0.5f);
        var live = game.GetCannonPlayerState();
        var opponent = Opponent(3);
        var state = opponent.GetComponent<CannonPlayerState>();
        // Puts the move being played first, then the remaining playerData, so list order is replay
        // order.
        var moves = new[] { opponent.currentMove }.Concat(opponent.playerData).ToList();
        var fire = moves.First(x => x.fire);
        var spin = moves.First(x => x.spin);
        // The move after the spin is the pose the cannon takes once that bullet is finished.
        var landed = moves[moves.IndexOf(spin) + 1];

        // The live player locks its power while the opponent aims.
        var ui = UIInputController.Instance;
        ui.OnPowerButtonClick();
        Host.RunFrames(30);
        ui.OnPowerButtonClick();

        float spinTaken = RunUntil(() => opponent.currentMove == spin);
        RunUntil(() => state.GetCannonFireController().GetBullet() != null);
        var bullet = state.GetCannonFireController().GetBullet();
        // currentBullet is 1-based, so bullet 1 is bulletPrefabs[0].
        var data = game.bulletPrefabs[fire.currentBullet - 1];
        var body = bullet.GetComponent<FireController>().GetRigidBody();
        Assert.Equal(data.name + "(Clone)", bullet.name);
        // Launch speed is BasePower plus Power times the recorded fire_power. For example, a base
        // of 20, a power of 40 and a fire_power of 0.5 would give 40.
        Assert.Equal(data.BasePower + data.Power * fire.fire_power, body.velocity.magnitude, 2);
        Near(new Vector3(fire.root_position_x, fire.root_position_y, fire.root_position_z), opponent.transform.position);
        Assert.True(Quaternion.Angle(Quaternion.Euler(fire.cannon_rotation_x, fire.cannon_rotation_y, fire.cannon_rotation_z), state.GetCannonBody().transform.rotation) < 0.1f);
        Assert.Equal(1, state.Stroke);

        // The opponent's shot leaves the live player's strokes, view and locked power alone.
        Assert.Equal("0", game.textController.strokeText.text);
        Assert.False(game.resumeShotCamera.gameObject.activeSelf);
        ui.OnPowerButtonClick();
        Assert.True(game.IsShooting());

        // The spin bends the flight once its recorded wait has passed.
        float spinAt = spinTaken + (float)spin.waitMilliseconds / 1000f;
        float across = body.velocity.x;
        Host.RunSeconds(spinAt - Time.time - 0.1f);
        Assert.Equal(across, body.velocity.x, 3);
        Host.RunSeconds(0.2f);
        Assert.True(Math.Abs(body.velocity.x - across) > 0.05f);

        // Once the bullet is over, the cannon takes its next recorded pose.
        RunUntil(() => opponent.currentMove == landed);
        Near(new Vector3(landed.root_position_x, landed.root_position_y, landed.root_position_z), opponent.transform.position);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, landed.root_rotation_y, 0f), opponent.transform.rotation) < 0.1f);
        // The live player's shot is over by now, and the turn stayed with it.
        Assert.Equal(1, live.Stroke);
        Assert.False(game.IsShooting());
        Assert.Same(live, game.GetCannonPlayerState());

        RunUntil(() => state.isHoleComplete);
        Assert.NotNull(state.getTotalHoleElaspedTime());
        // Each fire move in the recording counts as one stroke, so the totals match when the hole
        // is complete.
        Assert.Equal(moves.Count(x => x.fire), state.Stroke);
        RunUntil(() => new[] { 2, 4 }.All(x => Opponent(x).GetComponent<CannonPlayerState>().isHoleComplete));

        // Hole 2 has no recording: its opponents hold nothing up, and the course ends after it.
        CourseScene.HoleOut(live.gameObject);
        // Waits until hole 2 is current and a new GameController has replaced the old one, which
        // is destroyed with the scene.
        RunUntil(() => GameSettings.currentHoleNumber == 2 && GameController.Instance != game && GameController.Instance != null);
        Host.RunFrames(1);
        Assert.All(new[] { 2, 3, 4 }, x => Assert.Null(Opponent(x).playerData));
        CourseScene.HoleOut(GameController.Instance.GetCurrentCannonPlayer());
        RunUntil(() => StartGameController.Instance != null);
        Assert.True(GameSettings.isCourseComplete);
    }

    [Fact]
    public void MoveIsHeldUntilItsWaitHasPassed()
    {
        StartRace(1, 0f);
        var opponent = Opponent(4);
        var first = opponent.currentMove;
        Host.RunSeconds((float)first.waitMilliseconds / 1000f - 0.1f);
        Assert.Same(first, opponent.currentMove);
        Host.RunSeconds(0.2f);
        Assert.NotSame(first, opponent.currentMove);
    }

    [Fact]
    public void RepeatedFireMovesFireOnce()
    {
        // No recording for hole 2: the opponent replays moves handed to it.
        StartRace(2, 0f);
        var opponent = Opponent(2);
        var state = opponent.GetComponent<CannonPlayerState>();
        Assert.Null(opponent.playerData);
        // Two identical fire moves, a wait, then hole complete. The repeated fire does not shoot
        // again, so only one stroke counts.
        Func<NetworkObjectData> fire = () => new NetworkObjectData() { fire = true, fire_power = 0.3f, currentBullet = 1, waitMilliseconds = 100 };
        opponent.playerData = new List<NetworkObjectData>() { fire(), fire(), new NetworkObjectData() { waitMilliseconds = 500 }, new NetworkObjectData() { holeComplete = true } };

        RunUntil(() => state.isHoleComplete);
        Assert.Equal(1, state.Stroke);
    }

    [Fact]
    public void ASpinBeforeAShotFromAnotherPlaceIsReplayed()
    {
        StartRace(2, 0f);
        var opponent = Opponent(2);
        var state = opponent.GetComponent<CannonPlayerState>();
        Func<bool, NetworkObjectData> move = fire => new NetworkObjectData() { fire = fire, spin = !fire, fire_power = 0.3f, currentBullet = 1, root_position_x = 5, waitMilliseconds = 100 };
        // The second shot is from x = 5, and the spin recorded before it is still replayed, with
        // both fires counting.
        opponent.playerData = new List<NetworkObjectData>() { new NetworkObjectData() { fire = true, fire_power = 0.3f, currentBullet = 1 }, move(false), move(true), new NetworkObjectData() { holeComplete = true, root_position_x = 5 } };

        RunUntil(() => state.isHoleComplete);
        Assert.Equal(2, state.Stroke);
    }

    [Fact]
    public void RecordingIsChosenAtRandomAmongThoseForTheHoleAndPlayer()
    {
        // Forty draws with the same arguments give exactly two distinct recordings. Changing the
        // last argument gives a single recording that is not one of those two.
        var picks = Enumerable.Range(0, 40).Select(x => PlayerAutoRunMoves.GetFileData(0, 0, 1, 2)).Distinct().ToList();
        Assert.Equal(2, picks.Count);
        var other = Enumerable.Range(0, 10).Select(x => PlayerAutoRunMoves.GetFileData(0, 0, 1, 3)).Distinct().ToList();
        Assert.Single(other);
        Assert.DoesNotContain(other[0], picks);
    }
}
