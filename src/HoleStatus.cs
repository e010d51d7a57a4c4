/*
 * Holds the player's ranking and the current hole's index and name.
 */
using UnityEngine;

public class HoleStatus
{
    public int playerRanking;
    public int currentHoleIndex = 1;
    public string currentHoleName = string.Empty;
}
