using System;
using System.Collections.Generic;

/// <summary>
/// The achievements awarded so far, saved as one JSON value of UserPreferences.
/// </summary>
[Serializable]
public class Achievements
{
    public List<AchievementAwarded> Items = new List<AchievementAwarded>();
}
