/*
 * Labels a player tab: the text reads "Player N" and the bar shows sprite N-1 from Bars.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerTab : MonoBehaviour {
	public Image Bar;
	public Text PlayerText;
	public List<Sprite> Bars;

	private int playerNumber = 1;

	public void SetPlayerNumber(int number)
	{
		playerNumber = number;
		// Numbers outside 1..Bars.Count leave the bar sprite unchanged, while the text still
		// updates.
		if (Bar != null && Bars != null && Bars.Count >= playerNumber && playerNumber > 0) 
		{
			Bar.sprite = Bars [playerNumber - 1];
		}
		if (PlayerText != null) 
		{
			PlayerText.text = string.Format ("Player {0}", playerNumber);
		}
	}
}
