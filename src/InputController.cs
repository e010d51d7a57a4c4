using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// On the cannon's "Cannon" child: a touch drag (or the arrow keys, which the base class turns
/// into one) turns and tilts the cannon, on its player's turn while no shot is under way and no
/// dialog is open.
/// </summary>
public class InputController : QUARENEXTouchMonoBehaviour<InputController>
{
    /// <summary>
    /// Degrees of tilt (x) and turn (y) allowed around the starting aim; 360 leaves an axis free.
    /// </summary>
    public Vector3 rotationRange = new Vector3(60f, 360f, 0f);
    public float rotationSpeed = 10f;
    public float dampingTime = 0.2f;

    private Quaternion originalRotation;
    private Vector3 targetAngles;
    private Vector3 followAngles;
    private Vector3 followVelocity;

    void Start()
    {
        originalRotation = transform.localRotation;
    }

    protected override void OnTouchMoved(IEnumerable<TouchDetail> touches)
    {
        var game = GameController.Instance;
        var player = this.GetPlayerState();
        if (game == null || player == null || game.GetCurrentCannonPlayer() != player.gameObject || player.isFiring() || GameSettings.isDialogOpen)
        {
            return;
        }

        var move = touches.First().deltaPosition;
        transform.localRotation = SmoothRotator.Rotate(transform.localRotation, ref originalRotation, ref targetAngles, ref followAngles, ref followVelocity, rotationRange, rotationSpeed, dampingTime, move.x, move.y);
    }
}
