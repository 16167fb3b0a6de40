/*
 * Tile asset that pairs a palette index with a tilemap tile, a draw depth and an icon for the
 * palette.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;

[Serializable]
[CreateAssetMenu(fileName = "New PR Tile", menuName = "PR Editor/Create Tile")]
public class InEditor_Tile : ScriptableObject
{
    public int index;
    public TileBase _tile;
    /// <summary>
    /// -1 means there is no depth override.
    /// </summary>
    public int _z = -1;
    public Sprite CustomIcon;
    /// <summary>
    /// Falls back to index while _z is -1: a tile with index 4 and no override reports depth 4.
    /// </summary>
    public int zPos
    {
        get
        {
            if (_z == -1)
            {
                return index;
            }
            else
            {
                return _z;
            }
        }
        set
        {
            _z = value;
        }
    }

    /// <summary>
    /// A custom icon wins. Otherwise it takes the random tile's first sprite, the rule tile's
    /// default sprite or the raw image of the auto tile, and null for any other tile type.
    /// </summary>
    public Sprite GetTileIcon()
    {
        if (CustomIcon != null)
        {
            return CustomIcon;
        }
        else if (_tile is RandomTile)
        {
            // Needs m_Sprites to hold at least one entry.
            return (_tile as RandomTile).m_Sprites[0];
        }
        else if (_tile is RuleTile)
        {
            return (_tile as RuleTile).m_DefaultSprite;
        }
        else if (_tile is Ruccho.Utilities.FangAutoTile)
        {
            return (_tile as Ruccho.Utilities.FangAutoTile).RawTileImage;
        }
        else
        {
            return null;
        }
    }

    public bool IsWall
    {
        get
        {
            // Walls are recognised by subclass alone.
            return this is InEditor_TileWall;
        }
    }
}
