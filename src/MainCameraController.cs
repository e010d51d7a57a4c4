using UnityEngine;

/// <summary>
/// The player's camera, a child of the cannon's cart. It keeps to CameraPosition (a point behind
/// the cannon; CannonCollisonController clears it while it follows a rolling cart), or, zoomed out
/// to explore, exploreHeight above it.
/// </summary>
public class MainCameraController : QUARENEXBaseMonoBehaviour<MainCameraController>
{
    public enum CameraMode
    {
        FollowCannon,
        Explore
    }

    public CameraMode Mode;
    public GameObject CameraPosition;
    public GameObject zoomImage;
    public float exploreHeight = 40f;
    public float moveSpeed = 30f;

    public void EnableCamera()
    {
        GetComponent<Camera>().enabled = true;
        enabled = true;
    }

    /// <summary>
    /// The view goes off. The hole intro and the launch (for the shot camera) pass false: the
    /// camera keeps following the cannon behind them, so the view is right when it comes back.
    /// The prize and spin scenes pass true before hiding the player: the camera stops following
    /// too, until EnableCamera.
    /// </summary>
    public void DisableCamera(bool stopFollowing)
    {
        GetComponent<Camera>().enabled = false;
        if (stopFollowing)
        {
            enabled = false;
        }
    }

    public bool isCameraEnabled()
    {
        return gameObject.activeInHierarchy && GetComponent<Camera>().enabled;
    }

    /// <summary>
    /// Shows the zoom button, which the tutorial asks the player to press.
    /// </summary>
    public void showZoomImage()
    {
        zoomImage.SetActive(true);
    }

    /// <summary>
    /// The zoom button: switches between following the cannon and exploring.
    /// </summary>
    public void ToggleZoom()
    {
        Mode = Mode == CameraMode.FollowCannon ? CameraMode.Explore : CameraMode.FollowCannon;
    }

    void LateUpdate()
    {
        if (CameraPosition == null)
        {
            return;
        }

        var target = CameraPosition.transform.position;
        if (Mode == CameraMode.Explore)
        {
            target += Vector3.up * exploreHeight;
        }
        transform.position = Vector3.MoveTowards(transform.position, target, moveSpeed * Time.deltaTime);
    }
}
