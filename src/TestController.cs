/*
 * Hands a player state and network data to the socket client's logging coroutine, or does nothing
 * when no socket client exists.
 */
using UnityEngine;

public class TestController : MonoBehaviour
{
    public string outputDirectory = string.Empty;

    public void logPlayerData(CannonPlayerState playerState, NetworkObjectData data)
    {
        if(SocketClientController.Instance != null)
        {
            StartCoroutine(SocketClientController.Instance.LogPlayerData(playerState, data));
        }
    }
}
