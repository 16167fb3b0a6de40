// The game's layers as its scripts use them: walls 8 and obstacles 21 (mask 2097408), doors 10, mobs 16 (clicked by mouse).
using UnityEngine;

public static class Layers
{
    public const int Walls = 8, Player = 9, Door = 10, Mobs = 16, MonNoBody = 17, Pets = 18, Obstacles = 21, Destructible = 25;

    public static void Register()
    {
        LayerMask.SetLayerName(Walls, "Walls");
        LayerMask.SetLayerName(Player, "Player");
        LayerMask.SetLayerName(Door, "Door");
        LayerMask.SetLayerName(Mobs, "Mobs");
        LayerMask.SetLayerName(MonNoBody, "MonNoBody");
        LayerMask.SetLayerName(Pets, "Pets");
        LayerMask.SetLayerName(Obstacles, "Obstacles");
    }
}
