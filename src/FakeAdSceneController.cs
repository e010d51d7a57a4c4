/*
 * Plays the part of a rewarded video ad by replaying its callbacks: opening at start, started
 * after about two seconds, and rewarded when this object is destroyed. Each callback goes to
 * RewardAdEarnBullet when its instance passes the Extensions.IsNullOrEmpty check, and otherwise to
 * RewardAdController.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FakeAdSceneController : MonoBehaviour {
	private float elapsedTime = 0f;
	// Use this for initialization
	void Start () {
		if (!Extensions.IsNullOrEmpty(RewardAdEarnBullet.Instance))
		{
			RewardAdEarnBullet.Instance.HandleOnAdOpening(this, null);
		}
		else if (!Extensions.IsNullOrEmpty(RewardAdController.Instance))
		{
			RewardAdController.Instance.HandleOnAdOpening(this, null);
		}
	}

	void FixedUpdate () {
		// Inside FixedUpdate, Time.deltaTime is the fixed step, so with a 0.02 s step the started
		// callback comes after about 100 steps.
		if (elapsedTime < 2f)
		{
			elapsedTime += Time.deltaTime;
		}
		else if(elapsedTime != float.MaxValue)
		{
			// float.MaxValue marks the started callback as sent, so it fires only once.
			elapsedTime = float.MaxValue;
			if (!Extensions.IsNullOrEmpty(RewardAdEarnBullet.Instance))
			{
				RewardAdEarnBullet.Instance.HandleOnAdStarted(this, null);
			}
			else if (!Extensions.IsNullOrEmpty(RewardAdController.Instance))
			{
				RewardAdController.Instance.HandleOnAdStarted(this, null);
			}
		}
	}

	public void CloseScene()
	{
		// Unloading the scene destroys its objects, which runs OnDestroy and delivers the reward
		// when this object belongs to it.
		SceneManager.UnloadSceneAsync("FakeAdScene");
	}

	public void OnDestroy()
	{
		if (!Extensions.IsNullOrEmpty(RewardAdEarnBullet.Instance))
		{
			RewardAdEarnBullet.Instance.HandleOnAdRewarded(this, null);
		}
		else if (!Extensions.IsNullOrEmpty(RewardAdController.Instance))
		{
			RewardAdController.Instance.HandleOnAdRewarded(this, null);
		}
	}
}
