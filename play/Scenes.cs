// The scene builders of the start, one for each scene name the scripts load, registered with the SceneManager stand-in.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    public static void Register()
    {
        RegisterMenu();
        RegisterCamp();
        RegisterWorld();
        RegisterDungeon();
        RegisterEditor();
        RegisterOnline();
    }

    /// <summary>Registers a scene; the SceneManager stand-in runs its builder as Unity loads a saved scene: all roots made, then woken.</summary>
    public static void Add(string name, Action build)
    {
        SceneManager.RegisterScene(name, build);
    }

    static partial void RegisterMenu();
    static partial void RegisterCamp();
    static partial void RegisterWorld();
    static partial void RegisterDungeon();
    static partial void RegisterEditor();
    static partial void RegisterOnline();
}
