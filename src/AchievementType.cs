/// <summary>
/// Two enums: achievement kinds, and traditional versus race game types.
/// </summary>
public enum AchievementType
{
    General,
    UnlockBullet

}

public enum GameType
{
    Traditional,
    Race
}
