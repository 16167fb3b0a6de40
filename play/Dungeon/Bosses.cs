// The bosses of the boss arenas and the floors that hold them (BossAI_* prefabs), placed by Floors.Arena.
using UnityEngine;

public static partial class Bosses
{
    public static void Arena(string scene, GameManager gm)
    {
        ArenaA(scene, gm);
        ArenaB(scene, gm);
    }

    static partial void ArenaA(string scene, GameManager gm);
    static partial void ArenaB(string scene, GameManager gm);
}
