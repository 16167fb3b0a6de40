/*
 * Scene component that holds a list of tile assets assigned in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class PocketRoguesTileset : MonoBehaviour
{
    public List<InEditor_Tile> tiles;
}
