/*
 * Wall tile asset: its type marks it as a wall, and it carries an extra background tile.
 */
using UnityEngine;
using System;
using UnityEngine.Tilemaps;

[Serializable]
[CreateAssetMenu(fileName = "New PR Tile (Wall)", menuName = "PR Editor/Create Tile (Wall)")]
public class InEditor_TileWall : InEditor_Tile
{
    public TileBase _backgroundTile;
}
