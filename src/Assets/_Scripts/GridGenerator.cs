/*
 * Keeps a bool passage map of free cells, filled by probing 2D physics for colliders on a layer,
 * and sets up the A* Pathfinding grid graph from the generated floor's bool map. GenerateGrid
 * takes one of two routes: on a boss arena it resizes, rotates and rescans the grid graph and then
 * fills passageMap from physics overlaps; elsewhere it queues a work item that copies the floor
 * map into node walkability. The RegenerateArea overloads refresh part of passageMap after the
 * world changes, or ask the A* graph to update around a collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class WorldGrid : MonoBehaviour
{
    public LayerMask layer;
    public bool drawGizmos = false;

    public bool[,] passageMap { get; set; }

    public void InitGrid(int sizeX, int sizeY)
    {
        passageMap = new bool[sizeX, sizeY];
    }

    /// <summary>
    /// Waits for the next fixed update before generating, so the overlap checks run after a physics
    /// step.
    /// </summary>
    public IEnumerator GenerateGridWithDelay(float delay,int minX, int minY, int fullSizeX, int fullSizeY)
    {
        yield return new WaitForFixedUpdate();
        GenerateGrid(minX, minY, fullSizeX, fullSizeY);;
    }



    public void GenerateGrid(int minX , int minY, int fullSizeX, int fullSizeY)
    {
        if(GameManager.Instance.BossArena)
        {
            AstarData data = AstarPath.active.data;
            GridGraph gg = data.graphs[0] as GridGraph;
            Debug.Log("GenerationManager.Instance.GEN.floor: " + (GenerationManager.Instance.GEN.floor != null));
            
            if (GenerationManager.Instance.GEN.floor != null)
            {
                bool[,] map = GenerationManager.Instance.GEN.floor.GetBoolMap;
                int width = map.GetLength(0);
                int depth = map.GetLength(1);
                float nodeSize = 1;
                // width / 2 is integer division, so the centre is whole and both checks then add
                // 0.5: a 31 by 20 map gives (15.5, 10.5).
                gg.center = new Vector3(width / 2, depth / 2, 0);
                if (gg.center.x % 1 == 0) gg.center.x = gg.center.x + 0.5f;
                if (gg.center.y % 1 == 0) gg.center.y = gg.center.y + 0.5f;
                gg.SetDimensions(width, depth, nodeSize);
                // The same rotation is applied to the nodes and stored on the graph before Scan
                // rebuilds it.
                gg.RelocateNodes(gg.center, Quaternion.Euler(-90, 270, 90), 1, 1, 0);
                gg.rotation = new Vector3(-90, 270, 90);
                AstarPath.active.Scan();
                // passageMap is created only when missing; an existing map keeps its size.
                if (passageMap == null) InitGrid(fullSizeX, fullSizeY);

                if (passageMap.GetLength(0) > 0 && passageMap.GetLength(1) > 0)
                {
                    for (int x = minX; x < fullSizeX; x++)
                    {
                        for (int y = minY; y < fullSizeY; y++)
                        {
                            // An index outside passageMap is logged and skipped so the rest of the
                            // fill continues.
                            try
                            {
                                // A cell is passable when a box one third of a cell wide at its
                                // centre overlaps no collider on layer.
                                passageMap[x, y] = !Physics2D.OverlapBox(new Vector2(x, y), Vector2.one / 3, 0, layer);
                            }
                            catch
                            {
                                Debug.LogWarning($"PassageMap Error (point [{x}x{y}], passageMap size: {passageMap.GetLength(0)}x{passageMap.GetLength(1)})");
                            }
                        }
                    }
                }
            }
            else AstarPath.active.Scan();
        }
        else
        {
            bool[,] map = GenerationManager.Instance.GEN.floor.GetBoolMap;
            // Graph edits are queued as an A* work item rather than made directly.
            AstarPath.active.AddWorkItem(new AstarWorkItem(ctx =>
            {
                GridGraph gg = AstarPath.active.data.gridGraph;
                // Floor cell (k, j) is written to graph node (k + 10, j + 10), so the map sits 10
                // nodes in from the graph's corner; nodes past the map's edge become unwalkable.
                for (int j = 0; j < gg.depth - 10; j++)
                {
                    for (int k = 0; k < gg.width - 10; k++)
                    {
                        GridNodeBase node = gg.GetNode(k + 10, j + 10);
                        if (k < map.GetLength(0) && j < map.GetLength(1))
                            node.Walkable = map[k, j];
                        else if (node != null) node.Walkable = false;
                    }
                }
                // Connections are recalculated for every node after walkability changes, since
                // each node's links depend on its neighbours.
                gg.GetNodes((node) =>
                {
                    gg.CalculateConnections((GridNodeBase)node);
                });
            }));
        }
    }



    /// <summary>
    /// Re-probes a square from point - radius up to, but not including, point + radius: point (5,
    /// 5) with radius 2 covers 3 to 6 on each axis. Index 0 is skipped by the &gt; 0 tests.
    /// </summary>
    public void RegenerateArea(Vector2Int point, int radius)
    {
        for (int x = point.x - radius; x < point.x + radius; x++)
        {
            for (int y = point.y - radius; y < point.y + radius; y++)
            {
                if (x > 0 && x < passageMap.GetLength(0) && y > 0 && y < passageMap.GetLength(1))
                    passageMap[x, y] = !Physics2D.OverlapBox(new Vector2(x, y), Vector2.one / 3, 0, layer);
            }
        }
    }

    /// <summary>
    /// Same refresh, but against customLayer and with a box half a cell wide.
    /// </summary>
    public void RegenerateArea(Vector2Int point, int radius, LayerMask customLayer)
    {
        for (int x = point.x - radius; x < point.x + radius; x++)
        {
            for (int y = point.y - radius; y < point.y + radius; y++)
            {
                if (x > 0 && x < passageMap.GetLength(0) && y > 0 && y < passageMap.GetLength(1))
                    passageMap[x, y] = !Physics2D.OverlapBox(new Vector2(x, y), Vector2.one / 2, 0, customLayer);
            }
        }
    }

    /// <summary>
    /// Asks A* to update graphs inside the collider's bounds; a null collider gives an empty Bounds
    /// at the origin, and nothing happens without an active AstarPath.
    /// </summary>
    public void RegenerateArea(Collider2D coll)
    {
        if (AstarPath.active == null) return;
        Bounds b;
        if (coll != null) b = coll.bounds;
        else b = new Bounds();
        AstarPath.active.UpdateGraphs(b, 0.1f);
    }
}
