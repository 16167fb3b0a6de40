// Stand-in for the 2D Extras tiles RuleTile and RandomTile (Unity 2d-extras package): plain tiles with their default sprites.
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    public class RuleTile : TileBase
    {
        public Sprite m_DefaultSprite;
        public Tile.ColliderType m_DefaultColliderType = Tile.ColliderType.Sprite;

        internal override bool HasCollider { get { return m_DefaultColliderType != Tile.ColliderType.None; } }
    }
}

namespace UnityEngine.Tilemaps
{
    public class RandomTile : Tile
    {
        public Sprite[] m_Sprites = new Sprite[0];
    }
}
