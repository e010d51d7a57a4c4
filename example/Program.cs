/*
 * Drives the StartGame menu as a text console. Main points Host at a preferences folder, loads the
 * menu scene, then repeats a cycle for each input line: call the named public method on
 * StartGameController.Instance by reflection, run three frames, print. Print keeps a count in
 * logged so each log message appears once, then lists the controller's active GameObject fields
 * and the game settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: plays Unity's part for the first scene. It builds the StartGame menu, runs frames,
/// prints what the player sees, then takes one button press a line from standard input
/// (for example "showTourPanel 2" or "toggleBackgroundMusic") until the input ends.
/// Usage: dotnet run --project example [-- --prefs FOLDER]   (default folder: .prefs)
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var prefs = ".prefs";
        var index = Array.IndexOf(args, "--prefs");
        // A trailing --prefs with no value after it leaves the default folder.
        if (index >= 0 && index + 1 < args.Length)
        {
            prefs = args[index + 1];
        }
        Directory.CreateDirectory(prefs);

        Host.Reset(prefs);
        StartGameScene.Register();
        Host.LoadFirstScene("StartGame");
        Host.RunFrames(3);
        Print();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # run no frames and print nothing.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            Press(line);
            Host.RunFrames(3);
            Print();
        }
        return 0;
    }

    private static void Press(string line)
    {
        // The line is split at the first space only, so "showTourPanel 2" gives the name
        // "showTourPanel" and the argument "2".
        var parts = line.Split(new[] { ' ' }, 2);
        var menu = StartGameController.Instance;
        // A method matches by name if its parameter count fits whether an argument was given, or
        // if it has one parameter with a default value, which covers an omitted argument.
        var method = typeof(StartGameController).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .FirstOrDefault(m => m.Name == parts[0] && m.GetParameters().Length == (parts.Length > 1 ? 1 : 0)
                || m.Name == parts[0] && m.GetParameters().Length == 1 && m.GetParameters()[0].HasDefaultValue);
        if (menu == null || method == null)
        {
            Console.WriteLine("  no such button: " + parts[0]);
            return;
        }
        // A given argument is passed as text; an omitted one takes the parameter's default.
        var arguments = method.GetParameters().Length == 0 ? new object[0]
            : new object[] { parts.Length > 1 ? parts[1] : method.GetParameters()[0].DefaultValue };
        method.Invoke(menu, arguments);
    }

    private static int logged;

    private static void Print()
    {
        foreach (var message in Host.Log.Skip(logged))
        {
            Console.WriteLine("  log: " + message);
        }
        // Later calls skip the messages already printed.
        logged = Host.Log.Count;

        var menu = StartGameController.Instance;
        if (menu == null)
        {
            Console.WriteLine("  (the menu is not loaded)");
            return;
        }
        var shown = typeof(StartGameController).GetFields()
            .Where(f => f.FieldType == typeof(GameObject))
            .Select(f => (GameObject)f.GetValue(menu))
            .Where(o => o != null && o.activeSelf)
            .Select(o => o.name);
        Console.WriteLine("  showing: " + string.Join(", ", shown));
        Console.WriteLine(string.Format("  players: {0}, mode: {1}, race: {2}, music muted: {3}",
            GameSettings.LocalMultiplayerCount, GameSettings.playerMode, GameSettings.isRace, GameSettings.MuteBackgroundMusic));
    }
}
