using System;

/// <summary>
/// One recorded move of a player: the pose of the cannon, and a fire, a spin or the end of the
/// hole. JsonUtility fills it from the recorded moves, and it is logged to the socket server.
/// </summary>
[Serializable]
public class NetworkObjectData
{
    public float root_position_x;
    public float root_position_y;
    public float root_position_z;
    public float root_rotation_x;
    public float root_rotation_y;
    public float root_rotation_z;
    public float cannon_rotation_x;
    public float cannon_rotation_y;
    public float cannon_rotation_z;
    public bool fire;
    public float fire_power;
    public float fire_accurracy;
    public float fire_torque;
    public float fire_turn;
    public int currentBullet;
    public bool spin;
    public float spin_x;
    public float spin_y;
    public float spin_magnitude;
    public float spin_speed;
    public bool holeComplete;
    /// <summary>
    /// How long this move lasts before the next one is taken.
    /// </summary>
    public double waitMilliseconds;
}
