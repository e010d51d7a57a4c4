using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from a reset world, fresh game settings and its own PlayerPrefs folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string PrefsFolder = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(PrefsFolder);
        Host.Reset(PrefsFolder);
        typeof(GameSettings).TypeInitializer.Invoke(null, null);
    }

    /// <summary>
    /// A restart: the world and settings go, the saved preferences are read back from the folder.
    /// </summary>
    protected void Restart()
    {
        Host.Reset(PrefsFolder);
        typeof(GameSettings).TypeInitializer.Invoke(null, null);
    }

    public void Dispose()
    {
        // The engine logs an exception thrown inside a message or coroutine, as Unity's console does.
        var thrown = Host.Log.FirstOrDefault(line => line.StartsWith("Error: ") && line.Contains("Exception"));
        Host.Reset(null);
        try { Directory.Delete(PrefsFolder, true); } catch (IOException) { }
        Assert.True(thrown == null, thrown);
    }
}
