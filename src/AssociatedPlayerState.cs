/*
 * Links an object to the CannonPlayerState that AttachToObject updates.
 */
using UnityEngine;

public class AssociatedPlayerState : MonoBehaviour
{
    public CannonPlayerState playerState;
}
