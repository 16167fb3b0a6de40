/*
 * Repaints the attached Tilemap to match the current location when the object starts. The location
 * key is read from the saved "loc" value, or from PlayerPrefs "prevLocation" if that is empty. The
 * key is mapped to a MapTypes value, and Replace swaps every occupied cell for that type's tile.
 * Cells without a tile stay empty, and some map types leave the authored tiles untouched.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Tilemaps;
using c;

[RequireComponent(typeof(Tilemap))]
public class GenerateContextTilemap : MonoBehaviour
{
    public TileBase tile_Catacombs;
    public TileBase tile_Crypt;
    public TileBase tile_Prison;
    public TileBase tile_Garden;
    public TileBase tile_Hill;
    public TileBase tile_Borderlands;

    MapTypes location;
    string next;

    Tilemap tilemap;

    BoundsInt bounds;
    TileBase[] allTiles;

    private void Start()
    {
        // The saved "loc" value takes priority over PlayerPrefs; if both are empty, the switch
        // below falls to its default branch.
        if (string.IsNullOrEmpty(next))
        {
            next = FileBasedPrefs.GetString("loc", "");
        }
        if (string.IsNullOrEmpty(next))
        {
            next = PlayerPrefs.GetString("prevLocation");
        }

        tilemap = GetComponent<Tilemap>();
        bounds = tilemap.cellBounds;
        allTiles = tilemap.GetTilesBlock(bounds);
        Debug.Log("next: " + next);
        switch (next)
        {
            // Any key not listed, including an empty one, paints the crypt tile.
            default:
                Replace(MapTypes.CRYPT);
                break;

            // Boss variants share their floor's tile, so "floor_catacombsBoss" paints the same as
            // "floor_catacombs".
            case "floor_catacombs":
            case "floor_catacombsBoss":
                Replace(MapTypes.CATACOMBS);
                break;

            case "floor_prison":
            case "floor_prisonBoss":
                Replace(MapTypes.PRISON);
                break;

            case "floor_tomb":
                Replace(MapTypes.TOMB);
                break;

            case "floor_waterDung":
            case "floor_waterDungBoss":
                Replace(MapTypes.WATERDUNG);
                break;

            case "floor_ruins":
                Replace(MapTypes.RUINs);
                break;
        }
    }

    public void Replace(MapTypes location)
    {
        // Reads cellBounds fresh on each call rather than the cached bounds field, so it covers
        // the tilemap as it is when Replace runs.
        foreach (Vector3Int localPos in tilemap.cellBounds.allPositionsWithin)
        {
            Vector3Int localPlace = new Vector3Int(localPos.x, localPos.y, localPos.z);
            // Only cells that already hold a tile are replaced, which keeps the painted layout's
            // shape.
            if (tilemap.HasTile(localPlace))
            {
                switch (location)
                {
                    // These types skip SetTile, leaving the scene's tiles as authored; MapTypes
                    // values not named in this switch also change nothing.
                    case MapTypes._SHOP:
                    case MapTypes._AMBUSH:
                    case MapTypes.BOSS:
                    case MapTypes.TOWN:
                    case MapTypes.TUTORIAL:
                        break;

                    case MapTypes.CATACOMBS:
                        tilemap.SetTile(localPlace,tile_Catacombs);
                        break;

                    case MapTypes.CRYPT:
                        tilemap.SetTile(localPlace, tile_Crypt);
                        break;

                    case MapTypes.PRISON:
                        tilemap.SetTile(localPlace, tile_Prison);
                        break;

                    // The tile comes from this switch, not from matching names: TOMB paints
                    // tile_Hill, WATERDUNG paints tile_Garden, and both RUINs and PALACE paint
                    // tile_Borderlands.
                    case MapTypes.TOMB:
                        tilemap.SetTile(localPlace, tile_Hill);
                        break;

                    case MapTypes.WATERDUNG:
                        tilemap.SetTile(localPlace, tile_Garden);
                        break;

                    case MapTypes.RUINs:
                        tilemap.SetTile(localPlace, tile_Borderlands);
                        break;

                    case MapTypes.PALACE:
                        tilemap.SetTile(localPlace, tile_Borderlands);
                        break;
                }
            }
        }
    }
}
