// The start's first step, shared with the tests: a fresh world on a data folder, the assets and scenes registered, mainMenu loaded.
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Boot
{
    static bool registered;

    public static void Start(string dataPath, string firstScene = "mainMenu")
    {
        Directory.CreateDirectory(dataPath);
        Host.Reset(dataPath);
        if (!registered)
        {
            registered = true;
            Layers.Register();
            GameAssets.Register();
            Scenes.Register();
        }
        SceneManager.LoadScene(firstScene);
    }
}
