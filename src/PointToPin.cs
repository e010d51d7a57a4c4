/*
 * Turns this object toward the hole pin every frame and, once both the owning player and a
 * PlayerInfo are found, writes the distance to the pin, rounded up to whole units, into that
 * PlayerInfo. Start must find the object named GameController first, since LateUpdate uses it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PointToPin : MonoBehaviour {
	GameController gameController;
	PlayerInfo playerInfo;
	CannonPlayerState player;
	public List<Material> playerColours;
	public GameObject arrow;

	// Use this for initialization
	void Start () {
		gameController = GameObject.Find("GameController").GetComponent<GameController>();
	}

    /// <summary>
    /// An AssociatedPlayerState on the item or on the nearest ancestor that has one outranks a
    /// CannonPlayerState at the same level; null if neither is found.
    /// </summary>
    CannonPlayerState GetPlayer(GameObject item)
	{
		if (item.GetComponent<AssociatedPlayerState> () != null && item.GetComponent<AssociatedPlayerState> ().playerState != null) 
		{
			return item.GetComponent<AssociatedPlayerState> ().playerState;
		}
		CannonPlayerState playerState = item.GetComponent<CannonPlayerState> ();
		Transform trans = item.transform.parent;
		while (trans != null && playerState == null) 
		{
			if (trans.GetComponent<AssociatedPlayerState> () != null && trans.GetComponent<AssociatedPlayerState> ().playerState != null) 
			{
				return trans.GetComponent<AssociatedPlayerState> ().playerState;
			} else {
				playerState = trans.GetComponent<CannonPlayerState> ();
				if (playerState != null) 
				{
					break;
				}
			}
			trans = trans.parent;
		}
		return playerState;
	}

	// Update is called once per frame
	void LateUpdate () {
		this.transform.LookAt (this.gameController.GetHolePinPosition ());


		// Both lookups repeat each frame until both have succeeded.
		if (player == null || playerInfo == null) 
		{
			player = GetPlayer (this.gameObject);
			playerInfo = FindObjectOfType<PlayerInfo> ();
		} 

		if (playerInfo != null && player != null) {

			// Rounds up: 12.1 becomes 13, while 12.0 stays 12.
			var dist = Convert.ToInt32 (Math.Ceiling (gameController.GetDistanceToPin ()));
			playerInfo.YRDSToPIN = dist;
		}
	}

}
