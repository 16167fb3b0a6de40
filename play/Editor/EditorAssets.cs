// The map editor's assets: its tiles, the objects and creatures it places (Resources, by the name SavingObject's path ends in), its gizmo prefabs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static partial class GameAssets
{
    /// <summary>
    /// Layer given to both spawn-point prefabs; EditorScenes sets its bit in the manager's
    /// selectableObjects mask, next to Obstacles and Mobs.
    /// </summary>
    public const int EditorObjectsLayer = 25;

    public static List<InEditor_Tile> EditorTiles;
    public static GameObject EditorSpawnPoint, EditorRandomSpawnPoint, EditorBarrel, EditorRat;

    static partial void RegisterEditor()
    {
        // Each index equals the tile's list position, 0 to 3, and EditorScenes takes element 1
        // (Wall_Stone) as the default tile, so reordering changes both.
        EditorTiles = new List<InEditor_Tile>
        {
            EditorTile<InEditor_Tile>("Floor_Stone", 0, -1),
            EditorTile<InEditor_TileWall>("Wall_Stone", 1, -1),
            EditorTile<InEditor_Tile>("Floor_Dirt", 2, 1),
            EditorTile<InEditor_TileWall>("Wall_Brick", 3, -1)
        };
        EditorSpawnPoint = SpawnPoint("SpawnPoint", false);
        EditorRandomSpawnPoint = SpawnPoint("RandomSpawnPoint", true);
        EditorBarrel = Make.Prefab("Barrel_01", p =>
        {
            p.layer = Layers.Obstacles;
            Make.Go<SpriteRenderer>("Sprite", p.transform).sprite = Make.Sprite("barrel");
            p.AddComponent<BoxCollider2D>().size = Vector2.one;
            Kit.Serialized(p.AddComponent<Container>()).hp = 3;
            p.AddComponent<SavingObject>().path = "Prefabs/Objects/Barrel_01";
        });
        // Floors.Mobs needs at least one entry by the time this runs, as index 0 throws otherwise.
        EditorRat = Floors.Mobs[0]; // the floors' rat, loaded back by its name as a floor's save does
        SavesKit.Saved(EditorRat);
        Resources.Register("Barrel_01", EditorBarrel);
    }

    static T EditorTile<T>(string name, int index, int z) where T : InEditor_Tile
    {
        T t = ScriptableObject.CreateInstance<T>();
        t.name = name;
        t.index = index;
        t._z = z;
        // Names are lowercased for the asset lookups: Wall_Stone loads sprite wall_stone for its
        // tile and icon, and wall_stone_bg for its background tile.
        t._tile = PlainTile(name.ToLower());
        t.CustomIcon = Make.Sprite(name.ToLower());
        // The as cast gives null for the plain InEditor_Tile floors, so only wall tiles get a
        // background tile.
        InEditor_TileWall wall = t as InEditor_TileWall;
        if (wall != null)
            wall._backgroundTile = PlainTile(name.ToLower() + "_bg");
        return t;
    }

    static Tile PlainTile(string name)
    {
        Tile tile = ScriptableObject.CreateInstance<Tile>();
        tile.name = name;
        tile.sprite = Make.Sprite(name);
        return tile;
    }

    static GameObject SpawnPoint(string name, bool random)
    {
        return Make.Prefab(name, p =>
        {
            p.layer = EditorObjectsLayer;
            Make.Go<SpriteRenderer>("Sprite", p.transform).sprite = Make.Sprite(name);
            p.AddComponent<CircleCollider2D>().radius = 0.4f;
            // The two spawn prefabs differ only in name, sprite and this flag.
            p.AddComponent<InEditor_SpawnPosition>().RandomSpawnPosition = random;
        });
    }
}
