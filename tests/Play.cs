/*
 * Launches the game as the host does, through its scenes and commands, for the tests. The engine stand-in's state is
 * static, so the tests run one at a time and each launch begins with every object gone.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    // A fresh data folder: a new player.
    public static string NewFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    // Launches the game on that data folder (a new one when none is given), past the loading screen to the start scene.
    public static string Launch(string folder = null)
    {
        folder = folder ?? NewFolder();
        PlayerLoop.Reset();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        Scenes.Start();
        Do("wait 20");
        return folder;
    }

    // Launches and presses Start: the game scene is loaded and has begun.
    public static string StartGame(string folder = null)
    {
        folder = Launch(folder);
        Do("click StartButton", "wait 1");
        return folder;
    }

    public static void Do(params string[] lines)
    {
        foreach (var line in lines) Assert.True(Commands.Execute(line));
    }

    // The texts of the active objects, as `screen` lists them.
    public static string[] Texts()
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).ToArray();
    }

    public static bool Shows(string text)
    {
        return Texts().Any(t => t != null && t.Contains(text));
    }
}
