using System;
using System.Collections.Generic;

/// <summary>
/// The player's bullets, saved as one JSON value of UserPreferences.
/// </summary>
[Serializable]
public class BulletInventoryCollection
{
    public List<BulletInventory> Items = new List<BulletInventory>();
}
