/*
 * Runs a follow-the-shot camera through phases, using a status and an elapsed timer that is reset
 * at each phase change. SetMainCamera arms it with the main camera and a bullet. While Waiting, it
 * trails the bullet until WaitingSpeed seconds pass or the bullet is gone. Transition1 then tweens
 * it toward moveToPosition and lookToPosition. Transition2 closes on the main camera's pose and
 * deactivates the object on arrival, and OnDisable then re-enables the main camera.
 */
using System;
using System.Linq;
using UnityEngine;

public class CameraResumeShot : MonoBehaviour
{
	private void Start()
	{
		this.GameController = GameObject.Find("GameController").GetComponent<GameController>();
	}

	/// <summary>
	/// Ends the shot early. It does nothing while a bullet is still tracked or no main camera
	/// exists; otherwise it resets to Waiting, removes running iTween components so they stop
	/// moving the object, and deactivates it, which runs OnDisable.
	/// </summary>
	public void touchedMoved()
	{
		if (this.bullet != null)
		{
			return;
		}
		this.mainCameraController = this.GameController.getMainCamera();
		if (this.mainCameraController == null)
		{
			return;
		}
		this.elaspedTime = 0f;
		this.status = ResumeShotStatus.Waiting;
		base.GetComponents<iTween>().ToList().ForEach(c => UnityEngine.Object.Destroy(c));
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Must run before FixedUpdate reaches Transition2, because the smoothLookAt found here is read
	/// there.
	/// </summary>
	public void SetMainCamera(MainCameraController camera, GameObject bulletItem)
	{
		this.status = ResumeShotStatus.Waiting;
		this.mainCameraController = camera;
		this.smoothLookAt = this.mainCameraController.gameObject.GetComponent<SmoothLookAt>();
		this.bullet = bulletItem;
		this.elaspedTime = 0f;
	}

	private void FixedUpdate()
	{
		float speed = 0f;
		// One timer serves every phase and is zeroed on each phase change.
		this.elaspedTime += Extensions.deltaTimeScaled();
		if (this.status == ResumeShotStatus.Waiting)
		{
			// A destroyed or unset bullet skips straight to Transition1, since there is nothing to
			// follow.
			if (this.elaspedTime > this.WaitingSpeed || this.bullet == null)
			{
				this.status = ResumeShotStatus.Transition1;
				this.elaspedTime = 0f;
			}
			else
			{
				GameMusicController.Instance.FadeIn();
				Vector3 position = this.bullet.transform.position;
				// Example: with the bullet at the origin, forward +Z and up +Y, the target is
				// (0,2,-3), or (0,22,-3) once the hole is complete.
				position -= base.transform.forward * 3f;
				position += base.transform.up * 2f;
				if (GameController.Instance.isHoleComplete)
				{
					position.y += 20f;
				}
				base.transform.position = Extensions.MoveTowards(base.transform.position, position, 5f, 4f);
				Vector3 bulletPosition = this.bullet.transform.position;
				Vector3 direction = (bulletPosition - base.transform.position).normalized;
				Quaternion lookRotation = Quaternion.LookRotation(direction);
				// Slerping by the scaled delta each step turns the camera gradually toward the
				// bullet instead of snapping.
				base.transform.rotation = Quaternion.Slerp(base.transform.rotation, lookRotation, Extensions.deltaTimeScaled());
				return;
			}
		}
		Vector3 moveTarget = this.moveToPosition;
		Vector3 lookTarget = this.lookToPosition;
		if (this.mainCameraController == null)
		{
			this.mainCameraController = this.GameController.getMainCamera();
		}
		if (this.status == ResumeShotStatus.Transition1)
		{
			speed = this.Transition1Speed;
			// With skipTransition1 set, it only moves, at speed times 5 (15 with the default of
			// 3), and keeps its current rotation.
			if (!this.skipTransition1)
			{
				iTween.MoveTo(base.gameObject, moveTarget, speed);
				iTween.LookTo(base.gameObject, lookTarget, speed);
			}
			else
			{
				iTween.MoveTo(base.gameObject, moveTarget, speed * 5f);
			}
			// This phase also ends after WaitingSpeed seconds; its tweens are destroyed so they
			// don't fight the manual movement in Transition2.
			if (this.elaspedTime > this.WaitingSpeed)
			{
				this.status = ResumeShotStatus.Transition2;
				base.GetComponents<iTween>().ToList().ForEach(c => UnityEngine.Object.Destroy(c));
				this.elaspedTime = 0f;
			}
		}
		else if (this.status == ResumeShotStatus.Transition2)
		{
			float distance = Vector3.Distance(base.transform.position, this.mainCameraController.transform.position);
			// The two poses' Euler angles are normalized and compared as a vector distance, so the
			// check below needs both a close position and a close orientation.
			float angleDifference = Vector3.Distance(base.transform.rotation.eulerAngles.normalizeRotationVector(), this.mainCameraController.transform.rotation.eulerAngles.normalizeRotationVector());
			if (distance < 0.5f && angleDifference < 1f)
			{
				this.elaspedTime = 0f;
				this.status = ResumeShotStatus.Waiting;
				base.gameObject.SetActive(false);
				return;
			}
			base.transform.position = Extensions.MoveTowards(base.transform.position, this.mainCameraController.transform.position, 20f, 4f, 1f);
			// Within 5 units it turns twice, then five times, as fast toward the main camera
			// rotation and the SmoothLookAt target, so the final angle check can be met.
			if (distance < 5f)
			{
				base.transform.rotation = Quaternion.Slerp(base.transform.rotation, this.mainCameraController.transform.rotation, Extensions.deltaTimeScaled() * 2f);
				Vector3 targetPosition = this.smoothLookAt.Target.transform.position;
				Vector3 direction = (targetPosition - base.transform.position).normalized;
				Quaternion lookRotation = Quaternion.LookRotation(direction);
				base.transform.rotation = Quaternion.Slerp(base.transform.rotation, lookRotation, Extensions.deltaTimeScaled() * 5f);
			}
			else
			{
				base.transform.rotation = Quaternion.Slerp(base.transform.rotation, this.mainCameraController.transform.rotation, Extensions.deltaTimeScaled());
				Vector3 targetPosition = this.smoothLookAt.Target.transform.position;
				Vector3 direction = (targetPosition - base.transform.position).normalized;
				Quaternion lookRotation = Quaternion.LookRotation(direction);
				base.transform.rotation = Quaternion.Slerp(base.transform.rotation, lookRotation, Extensions.deltaTimeScaled());
			}
		}
		// A tap on any step calls touchedMoved, which only acts once the bullet reference is null.
		if (Input.touches.Any(x => x.tapCount > 0))
		{
			this.touchedMoved();
		}
	}

	/// <summary>
	/// Hands control back to the main camera however this object gets deactivated.
	/// </summary>
	private void OnDisable()
	{
		if (MainCameraController.Instance == null)
		{
			return;
		}
		MainCameraController.Instance.EnableCamera();
	}

	private void OnEnable()
	{
	}

	public float WaitingSpeed = 2f;

	public float Transition1Speed = 3f;

	public float Transition2Speed = 3f;

	private GameController GameController;

	private MainCameraController mainCameraController;

	private SmoothLookAt smoothLookAt;

	private ResumeShotStatus status;

	private GameObject bullet;

	public Vector3 moveToPosition;

	public Vector3 lookToPosition;

	private float elaspedTime;

	public bool skipTransition1;

	private enum ResumeShotStatus
	{
		Waiting,
		Transition1,
		Transition2,
		Transition3
	}
}
