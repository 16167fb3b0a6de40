/*
 * Holds only serialized settings and runtime links and runs no code of its own. The default
 * footprint is 8 by 8 tiles, every door starts at -1, and every per-side array starts empty.
 */
using UnityEngine;

// A hand-made room prefab: its size in tiles, door offsets per side (-1: no door), and what to show per side.
public class PalaceRoom : MonoBehaviour
{
    public int sizeX = 8;
    public int sizeY = 8;

    [Header("Doors (offset from the room corner, -1: none)")]
    public int DoorNorth = -1;
    public int DoorEst = -1;
    public int DoorSouth = -1;
    public int DoorWest = -1;

    [Header("Start and stairs")]
    public bool canBeStartRoom = true;
    public bool canBeStairsRoom = true;
    public Vector2 StartPosition;
    public Vector2 StairsPosition;

    [Header("Objects per side")]
    public bool useDirectionDisabling;
    public GameObject[] disable_IfDoorNorth = new GameObject[0];
    public GameObject[] disable_IfDoorEst = new GameObject[0];
    public GameObject[] disable_IfDoorSouth = new GameObject[0];
    public GameObject[] disable_IfDoorWest = new GameObject[0];
    public GameObject[] enable_IfDoorNorth = new GameObject[0];
    public GameObject[] enable_IfDoorEst = new GameObject[0];
    public GameObject[] enable_IfDoorSouth = new GameObject[0];
    public GameObject[] enable_IfDoorWest = new GameObject[0];

    /// <summary>
    /// The entries are WeightedRandom_GameObject, whose value defaults to 100.
    /// </summary>
    public WeightedRandom_GameObject[] ObjectsWithChance = new WeightedRandom_GameObject[0];

    /// <summary>
    /// Hidden from the inspector, but since they are public, Unity still serializes them. They link
    /// the room to a Generation.Room and to one PalaceRoom on each side.
    /// </summary>
    [HideInInspector] public Generation.Room room;
    [HideInInspector] public PalaceRoom neighbr_N;
    [HideInInspector] public PalaceRoom neighbr_E;
    [HideInInspector] public PalaceRoom neighbr_S;
    [HideInInspector] public PalaceRoom neighbr_W;
}
