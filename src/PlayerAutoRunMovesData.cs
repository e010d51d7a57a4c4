using System.Collections.Generic;

/// <summary>
/// The recorded moves that race opponents replay: the key names tour (0-based), course (0-based),
/// hole (1-based) and player number, plus a suffix when one hole and player has several
/// recordings; the value is the JSON array of NetworkObjectData logged while the hole was played.
/// The first course of the first tour puts its tee at the origin and its pin 100 ahead (+z).
/// </summary>
public static partial class PlayerAutoRunMoves
{
    private static void initializeMoves()
    {
        playerMoves = new Dictionary<string, string>()
        {
            // Aims, fires, spins the bullet left, lands short of the green, chips in.
            { "0.0.1.2.1", @"[
{""waitMilliseconds"":1500},
{""cannon_rotation_x"":-10,""cannon_rotation_y"":4,""waitMilliseconds"":1000},
{""cannon_rotation_x"":-12,""cannon_rotation_y"":3,""waitMilliseconds"":500},
{""cannon_rotation_x"":-12,""cannon_rotation_y"":3,""fire"":true,""fire_power"":0.82,""fire_accurracy"":0.04,""currentBullet"":1,""waitMilliseconds"":150},
{""cannon_rotation_x"":-12,""cannon_rotation_y"":3,""fire"":true,""fire_power"":0.82,""fire_accurracy"":0.04,""currentBullet"":1,""waitMilliseconds"":100},
{""cannon_rotation_x"":-12,""cannon_rotation_y"":3,""spin"":true,""spin_x"":-0.6,""spin_y"":0.2,""spin_magnitude"":1,""spin_speed"":2,""waitMilliseconds"":900},
{""cannon_rotation_x"":-12,""cannon_rotation_y"":3,""waitMilliseconds"":4000},
{""root_position_x"":4.2,""root_position_z"":63.5,""root_rotation_y"":-4,""cannon_rotation_x"":-8,""cannon_rotation_y"":-4,""waitMilliseconds"":1200},
{""root_position_x"":4.2,""root_position_z"":63.5,""root_rotation_y"":-4,""cannon_rotation_x"":-6,""cannon_rotation_y"":-5,""waitMilliseconds"":600},
{""root_position_x"":4.2,""root_position_z"":63.5,""root_rotation_y"":-4,""cannon_rotation_x"":-6,""cannon_rotation_y"":-5,""fire"":true,""fire_power"":0.5,""fire_accurracy"":-0.02,""currentBullet"":1,""waitMilliseconds"":5000},
{""root_position_z"":100,""holeComplete"":true}
]" },
            // Straight and long, then a putt.
            { "0.0.1.2.2", @"[
{""waitMilliseconds"":2000},
{""cannon_rotation_x"":-14,""waitMilliseconds"":800},
{""cannon_rotation_x"":-14,""fire"":true,""fire_power"":0.95,""fire_accurracy"":0.01,""currentBullet"":1,""waitMilliseconds"":300},
{""cannon_rotation_x"":-14,""spin"":true,""spin_y"":0.5,""spin_magnitude"":1,""spin_speed"":1,""waitMilliseconds"":600},
{""root_position_x"":-1.5,""root_position_z"":91,""root_rotation_y"":1,""cannon_rotation_y"":1,""waitMilliseconds"":900},
{""root_position_x"":-1.5,""root_position_z"":91,""root_rotation_y"":1,""cannon_rotation_y"":1,""fire"":true,""fire_power"":0.08,""currentBullet"":1,""waitMilliseconds"":4000},
{""root_position_z"":100,""holeComplete"":true}
]" },
            // The bomb, curled right onto the green, then a putt.
            { "0.0.1.3", @"[
{""waitMilliseconds"":1000},
{""cannon_rotation_x"":-9,""cannon_rotation_y"":-6,""waitMilliseconds"":1200},
{""cannon_rotation_x"":-9,""cannon_rotation_y"":-6,""fire"":true,""fire_power"":0.88,""fire_accurracy"":-0.1,""currentBullet"":2,""waitMilliseconds"":250},
{""cannon_rotation_x"":-9,""cannon_rotation_y"":-6,""spin"":true,""spin_x"":0.8,""spin_magnitude"":1,""spin_speed"":1.5,""waitMilliseconds"":1200},
{""root_position_x"":2.8,""root_position_z"":96.4,""root_rotation_y"":-2,""cannon_rotation_y"":-2,""waitMilliseconds"":1000},
{""root_position_x"":2.8,""root_position_z"":96.4,""root_rotation_y"":-2,""cannon_rotation_y"":-2,""fire"":true,""fire_power"":0.05,""currentBullet"":1,""waitMilliseconds"":4000},
{""root_position_z"":100,""holeComplete"":true}
]" },
            // Short of the water, a second shot to the edge of the green, then a putt.
            { "0.0.1.4", @"[
{""waitMilliseconds"":2500},
{""cannon_rotation_x"":-7,""waitMilliseconds"":700},
{""cannon_rotation_x"":-7,""fire"":true,""fire_power"":0.6,""currentBullet"":1,""waitMilliseconds"":200},
{""cannon_rotation_x"":-7,""spin"":true,""spin_x"":-0.3,""spin_magnitude"":1,""spin_speed"":1,""waitMilliseconds"":1000},
{""root_position_x"":-2,""root_position_z"":44,""cannon_rotation_x"":-6,""cannon_rotation_y"":2,""waitMilliseconds"":1500},
{""root_position_x"":-2,""root_position_z"":44,""cannon_rotation_x"":-6,""cannon_rotation_y"":2,""fire"":true,""fire_power"":0.45,""currentBullet"":1,""waitMilliseconds"":5000},
{""root_position_x"":0.6,""root_position_z"":93,""waitMilliseconds"":800},
{""root_position_x"":0.6,""root_position_z"":93,""fire"":true,""fire_power"":0.04,""currentBullet"":1,""waitMilliseconds"":4000},
{""root_position_z"":100,""holeComplete"":true}
]" },
        };
    }
}
