// Stand-in for Ruccho.Utilities.FangAutoTile (Fang Auto Tile package): an auto tile that keeps its source image, not drawn.
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Ruccho.Utilities
{
    public class FangAutoTile : TileBase
    {
        public Sprite RawTileImage;
    }
}
