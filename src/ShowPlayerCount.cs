/*
 * Shows exactly one of four player-count icons matching GameSettings.LocalMultiplayerCount,
 * redrawing only when that count changes.
 */
using UnityEngine;

public class ShowPlayerCount : MonoBehaviour 
{
    public GameObject OnePlayerIcon;
    public GameObject TwoPlayersIcon;
    public GameObject ThreePlayersIcon;
    public GameObject FourPlayersIcon;

    /// <summary>
    /// Starts at 0, so the first Update with any count from 1 to 4 differs from it and draws an
    /// icon.
    /// </summary>
    private int previousNumberOfPlayers;

    // Use this for initialization
    void Start () 
    {
        // All hidden at start; Update decides which one becomes visible.
        OnePlayerIcon.SetActive(false);
        TwoPlayersIcon.SetActive(false);
        ThreePlayersIcon.SetActive(false);
        FourPlayersIcon.SetActive(false);
    }
    
    // Update is called once per frame
    void Update () 
    {
        // All four are hidden before one is shown, so a count outside 1 to 4 leaves every icon
        // hidden.
        if( previousNumberOfPlayers != GameSettings.LocalMultiplayerCount )
        {
            OnePlayerIcon.SetActive(false);
            TwoPlayersIcon.SetActive(false);
            ThreePlayersIcon.SetActive(false);
            FourPlayersIcon.SetActive(false);
            
            previousNumberOfPlayers = GameSettings.LocalMultiplayerCount;

            if ( GameSettings.LocalMultiplayerCount == 1)
            {
                OnePlayerIcon.SetActive(true);
            }
            else if ( GameSettings.LocalMultiplayerCount == 2)
            {
                TwoPlayersIcon.SetActive(true);
            }
            else if ( GameSettings.LocalMultiplayerCount == 3)
            {
                ThreePlayersIcon.SetActive(true);
            }
            else if ( GameSettings.LocalMultiplayerCount == 4)
            {
                FourPlayersIcon.SetActive(true);
            }
        }
    }
}
