using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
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
        ResetStatics();
    }

    /// <summary>
    /// A restart: the world and settings go, the saved preferences are read back from the folder.
    /// </summary>
    protected void Restart()
    {
        Host.Reset(PrefsFolder);
        ResetStatics();
    }

    /// <summary>
    /// The game's static state starts again, as at a new start of the program. Invoking a type
    /// initializer through reflection only makes sure it ran once; a direct call runs it again.
    /// </summary>
    private static void ResetStatics()
    {
        foreach (var type in new[] { typeof(GameSettings), typeof(MCGIAPUtility) })
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
            {
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
            var method = new DynamicMethod("ResetStatics", null, Type.EmptyTypes, type.Module, true);
            var il = method.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            ((Action)method.CreateDelegate(typeof(Action)))();
        }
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
