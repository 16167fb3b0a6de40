// Test helper: a fresh data folder and the game started through play's own boot, one test at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    public static string Data;

    /// <summary>A fresh data folder and the first scene (or another) loaded, as the start does.</summary>
    public static void Start(string scene = "mainMenu", Action<string> beforeLoad = null)
    {
        // A new folder for each start, so no prefs carry over between tests.
        Data = Path.Combine(Path.GetTempPath(), "pr-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Data);
        Host.Reset(Data);
        // Runs after the reset and before boot, so prefs written here are there when the scene
        // loads.
        if (beforeLoad != null)
            beforeLoad(Data);
        Boot.Start(Data, scene);
    }

    /// <summary>A generated floor at depth deep (PP curDeep), made again until it holds the named object (its props are random); that object.</summary>
    public static GameObject Floor(string scene, int deep, string name, Action<Generation> setup = null)
    {
        GameObject found = null;
        // Up to 12 tries. The !found check uses Unity's bool conversion.
        for (int i = 0; i < 12 && !found; i++)
        {
            Start(scene, d => { PlayerPrefs.SetInt("input", 3); PlayerPrefs.SetInt("curDeep", deep); });
            if (setup != null)
                setup(UnityEngine.Object.FindObjectOfType<Generation>());
            Frames(10);
            found = Find(name);
        }
        Assert.True(found, name + " on " + scene);
        return found;
    }

    public static void Frames(int n)
    {
        Host.RunFrames(n);
    }

    public static GameObject Find(string name)
    {
        return Commands.FindActive(name);
    }

    public static string Scene
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
    }
}
