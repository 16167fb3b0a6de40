// The assets of the start, registered with the Resources stand-in: what the scripts load by path, and the prefabs the scenes hand on.
using UnityEngine;

public static partial class GameAssets
{
    public static void Register()
    {
        RegisterMenu();
        RegisterItems();
        RegisterDungeon();
        RegisterCamp();
        RegisterEditor();
        RegisterOnline();
    }

    static partial void RegisterMenu();
    static partial void RegisterItems();
    static partial void RegisterDungeon();
    static partial void RegisterCamp();
    static partial void RegisterEditor();
    static partial void RegisterOnline();
}
