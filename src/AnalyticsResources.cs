/// <summary>
/// Constant event-name strings, so every caller passes the same spelling for an event.
/// </summary>
public static class AnalyticsResources
{
    /// <summary>
    /// Changing a value changes the string for all callers, while renaming the constant only
    /// changes code; StartGame has no space, unlike the other names.
    /// </summary>
    public const string StartGame = "StartGame";
    public const string SelectCourse = "Select Course";
    public const string PlayCampaign = "Play Campaign";
    public const string PracticeHole = "Practice Hole";
    public const string PlayBonus = "Play Bonus";
    public const string PlayTutorial = "Play Tutorial";
    public const string ShotData = "Shot Data";
    public const string HoleComplete = "Hole Complete";
    public const string SkinMenu = "Skin Menu";
    public const string SkinSelection = "Skin Selection";
    public const string CollectPrize = "Collect Prize";
    public const string Pause = "Pause";
    public const string Resume = "Resume";
    public const string Restart = "Restart";
    public const string ExitToMenu = "Exit To Menu";


}
