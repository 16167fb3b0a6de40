/*
 * Reskins a tilemap to match the current location. Start calls Init, which reads a location key
 * from FileBasedPrefs ("loc") or, failing that, from PlayerPrefs ("prevLocation"), maps it to a
 * MapTypes value, and then hands off to Replace. Replace picks the tile field for that value and
 * overwrites every painted cell of the sibling Tilemap with it, and can spawn a shadow prefab for
 * each cell. For the DIRT_DUNG location, cells painted in a second tilemap are also copied in with
 * the same tile.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[RequireComponent(typeof(Tilemap))]
public class AutoLocationTilemap : MonoBehaviour
{
    public TileBase tile_catacombs;
    public TileBase tile_crypt;
    public TileBase tile_prison;
    public TileBase tile_tomb;
    public TileBase tile_waterDung;
    public TileBase tile_borderlands;
    public TileBase tile_grotto;

    [Space]
    public Tilemap addFromTilemap;

    [Space]
    public GameObject shadowsPrefab;
    public Vector2 shadowsPosOffset;

    /// <summary>
    /// Init sets this before it calls Replace, and Replace switches on it, so the two must run in
    /// that order.
    /// </summary>
    private c.MapTypes location;

    /// <summary>
    /// Location key that survives the recursive Init retries, so a fresh prefs lookup happens only
    /// when it is empty.
    /// </summary>
    private string next;
    /// <summary>
    /// Count of unmatched keys. It is never reset, so it adds up over every Init call on this
    /// component.
    /// </summary>
    private int fails;
    public void Start()
    {
        Init();
    }

    public void Init()
    {
        if (string.IsNullOrEmpty(next))
        {
            next = FileBasedPrefs.GetString("loc", "");
        }

        // PlayerPrefs is read only when next is still empty after the FileBasedPrefs lookup.
        if (string.IsNullOrEmpty(next))
        {
            next = PlayerPrefs.GetString("prevLocation");
        }


        Debug.Log("NEXT: " + next);

        switch (next)
        {
            case "floor_catacombs":
                location = c.MapTypes.CATACOMBS;
                break;
            // Boss variants map to the same MapTypes value as their base floor, so they get the
            // same tile.
            case "floor_catacombsBoss":
                location = c.MapTypes.CATACOMBS;
                break;
            case "floor_crypt":
                location = c.MapTypes.CRYPT;
                break;
            case "floor_prison":
                location = c.MapTypes.PRISON;
                break;
            case "floor_prisonBoss":
                location = c.MapTypes.PRISON;
                break;
            case "floor_tomb":
                location = c.MapTypes.TOMB;
                break;
            case "floor_waterDung":
                location = c.MapTypes.WATERDUNG;
                break;
            case "floor_waterDungBoss":
                location = c.MapTypes.WATERDUNG;
                break;
            case "floor_ruins":
                location = c.MapTypes.RUINs;
                break;
            case "floor_dirtDung":
                location = c.MapTypes.DIRT_DUNG;
                break;
            // An unknown key retries with prevLocation. With fails starting at 0, the first and
            // second misses recurse (fails becomes 1, then 2), and the third sets fails to 3 and
            // falls back to CRYPT. If prevLocation is empty, the retry reads "loc" again.
            default:
                next = PlayerPrefs.GetString("prevLocation");
                fails++;
                if (fails < 3)
                {
                    Init();
                    return;
                }
                location = c.MapTypes.CRYPT;
                break;
        }

        Replace();
    }

    private void Replace()
    {
        Tilemap tilemap = GetComponent<Tilemap>();

        BoundsInt bounds = tilemap.cellBounds;

        TileBase newTile = null;

        switch (location)
        {
            case c.MapTypes.CATACOMBS:
                newTile = tile_catacombs;
                break;
            case c.MapTypes.PRISON:
                newTile = tile_prison;
                break;
            case c.MapTypes.CRYPT:
                newTile = tile_crypt;
                break;
            case c.MapTypes.TOMB:
                newTile = tile_tomb;
                break;
            case c.MapTypes.WATERDUNG:
                newTile = tile_waterDung;
                break;
            case c.MapTypes.RUINs:
                newTile = tile_borderlands;
                break;
            case c.MapTypes.DIRT_DUNG:
                newTile = tile_grotto;
                break;
            // These MapTypes values leave newTile null, so Replace returns without changing the
            // map.
            case c.MapTypes.BOSS:
                break;
            case c.MapTypes._SHOP:
                break;
            case c.MapTypes._AMBUSH:
                break;
            case c.MapTypes.TOWN:
                break;
            case c.MapTypes.TUTORIAL:
                break;
        }

        if (newTile == null) return;

        Debug.Log(gameObject.name + " min: " + bounds.xMin + ":" + bounds.yMin);
        Debug.Log(gameObject.name + " max: " + bounds.xMax + ":" + bounds.yMax);

        // The max of cellBounds is exclusive and only layer z = 0 is scanned. Empty cells stay
        // empty, so the painted shape is kept and only the tile changes.
        for (int x = bounds.xMin; x < bounds.xMax; x++)
        {
            for (int y = bounds.yMin; y < bounds.yMax; y++)
            {
                if (tilemap.GetTile(new Vector3Int(x, y, 0)) != null)
                {
                    tilemap.SetTile(new Vector3Int(x, y, 0), newTile);

                    if (shadowsPrefab != null)
                    {
                        // The cell indices plus shadowsPosOffset are passed as a world position.
                        // One shadow is made for each replaced cell, and each is parented to this
                        // object.
                        Instantiate(shadowsPrefab, new Vector3(x + shadowsPosOffset.x, y + shadowsPosOffset.y, 0), Quaternion.identity, transform);
                    }
                }
            }
        }

        // Cells painted in addFromTilemap are added to this tilemap at the same cell coordinates
        // with the grotto tile. No shadows are spawned for them.
        if (location == c.MapTypes.DIRT_DUNG && addFromTilemap != null)
        {
            BoundsInt boundsFrom = addFromTilemap.cellBounds;

            for (int x = boundsFrom.xMin; x < boundsFrom.xMax; x++)
            {
                for (int y = boundsFrom.yMin; y < boundsFrom.yMax; y++)
                {
                    if (addFromTilemap.GetTile(new Vector3Int(x, y, 0)) != null)
                    {
                        tilemap.SetTile(new Vector3Int(x, y, 0), newTile);
                    }
                }
            }
        }
    }
}
