/*
 * Once GameController.Instance passes the IsNullOrEmpty check, shows the touch-to-continue prompt
 * after 2.5 seconds and keeps the main camera disabled on every step; disabling hides the prompt
 * and re-enables the camera.
 */
using UnityEngine;

public class StartHoleCamera : MonoBehaviour
{
	private void FixedUpdate()
	{
		if (Extensions.IsNullOrEmpty(GameController.Instance))
		{
			return;
		}
		this.elaspedTime += Time.deltaTime;
		if (this.elaspedTime > 2.5f)
		{
			UIInputController.Instance.showTouchToContinueText();
		}
		if (MainCameraController.Instance != null && MainCameraController.Instance.isCameraEnabled())
		{
			MainCameraController.Instance.DisableCamera(false);
		}
	}

	private void OnDisable()
	{
		if (UIInputController.Instance != null)
		{
			UIInputController.Instance.hideTouchToContinueText();
		}
		if (MainCameraController.Instance != null)
		{
			MainCameraController.Instance.EnableCamera();
		}
	}

	private float elaspedTime;
}
