// The bosses of the boss arenas and the floors that hold them (BossAI_* prefabs), placed by Floors.Arena.
using UnityEngine;
using UnityEngine.Events;

public static partial class Bosses
{
    public static void Arena(string scene, GameManager gm)
    {
        ArenaA(scene, gm);
        ArenaB(scene, gm);
    }

    /// <summary>The arena's entrance (TriggerEvent): a line across the room, three steps in, that opens the fight when the player passes it.</summary>
    static TriggerEvent Entrance(UnityAction enter)
    {
        TriggerEvent entrance = Make.Go<TriggerEvent>("ArenaEntrance");
        entrance.transform.position = new Vector3(-2, 0);
        BoxCollider2D box = entrance.gameObject.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(0.5f, 12f);
        entrance.onEnter.AddListener(enter);
        return entrance;
    }

    static partial void ArenaA(string scene, GameManager gm);
    static partial void ArenaB(string scene, GameManager gm);
}
