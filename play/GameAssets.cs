// The assets of the start, registered with the Resources stand-in: what the scripts load by path, and the prefabs the scenes hand on.
using UnityEngine;

public static partial class GameAssets
{
    public static void Register()
    {
    }
}
