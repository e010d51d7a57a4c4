using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hole in play: where the players start (tee), the pin they aim at, the indicator shown when
/// a shot is estimated to land on the green, and the achievements waiting to be shown.
/// </summary>
public class HoleController : QUARENEXBaseMonoBehaviour<HoleController>
{
    public Transform tee;
    public Transform pin;
    public GameObject greenIndicator;

    /// <summary>
    /// Filled by OnHoleAward; GameController opens AwardAchievement while it holds entries and
    /// AchievementController removes the one it showed.
    /// </summary>
    public List<Achievement> AchievementsToRun = new List<Achievement>();
}
