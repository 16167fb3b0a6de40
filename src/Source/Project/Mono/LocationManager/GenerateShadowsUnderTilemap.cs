/*
 * Spawns one shadowPrefab instance, parented to this object, at the world position of each
 * occupied cell of the attached Tilemap during Awake.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Rendering;

[RequireComponent(typeof(Tilemap))]
public class GenerateShadowsUnderTilemap : MonoBehaviour
{
    public GameObject shadowPrefab;

    Tilemap tilemap;

    public void Awake()
    {
        tilemap = GetComponent<Tilemap>();
        foreach (Vector3Int localPos in tilemap.cellBounds.allPositionsWithin)
        {
            Vector3Int localPlace = new Vector3Int(localPos.x, localPos.y, localPos.z);
            Vector3 place = tilemap.CellToWorld(localPlace);
            if (tilemap.HasTile(localPlace))
            {
                // Making the shadows children of this transform means they move with it and are
                // destroyed along with it.
                Instantiate(shadowPrefab, place, Quaternion.identity, transform);
            }
        }
    }
}
