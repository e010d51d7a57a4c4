/*
 * Finds the player state that owns this object and caches it, retrying every frame until a lookup
 * succeeds.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerMarker : MonoBehaviour {
	CannonPlayerState player;
	public List<Material> playerColours;

	// Use this for initialization
	void Start () {
		
	}

    /// <summary>
    /// Lookup order: an AssociatedPlayerState with a state on the item wins, then the item's own
    /// CannonPlayerState; otherwise each ancestor in turn, where an AssociatedPlayerState outranks
    /// that level's CannonPlayerState. Returns null when no level has either.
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
		// Once a player is cached, no further searching happens.
		if (player == null) 
		{
			player = GetPlayer (this.gameObject);
		}

		if (player != null) {
		}
	}

}
