// Stand-in for AstarPath and its graph data (A* Pathfinding Project): keeps grid sizes and node walkability; scans and graph updates do nothing since AIPath walks straight.
using System;
using UnityEngine;

namespace Pathfinding
{
    public interface IWorkItemContext
    {
    }

    public class AstarWorkItem : IWorkItemContext
    {
        public readonly Action<IWorkItemContext> update;

        public AstarWorkItem(Action<IWorkItemContext> update)
        {
            this.update = update;
        }
    }

    public class GraphNode
    {
        public bool Walkable = true;
    }

    public class GridNodeBase : GraphNode
    {
    }

    public class NavGraph
    {
    }

    public class GridGraph : NavGraph
    {
        public Vector3 center;
        public Vector3 rotation;
        public int width;
        public int depth;
        public float nodeSize = 1f;
        GridNodeBase[] nodes = new GridNodeBase[0];

        public void SetDimensions(int width, int depth, float nodeSize)
        {
            this.width = width;
            this.depth = depth;
            this.nodeSize = nodeSize;
            nodes = new GridNodeBase[width * depth];
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = new GridNodeBase();
            }
        }

        /// <summary>
        /// rotation, aspectRatio and isometricAngle are ignored here; the A* grid graph uses them
        /// to place its nodes.
        /// </summary>
        public void RelocateNodes(Vector3 center, Quaternion rotation, float nodeSize, float aspectRatio = 1, float isometricAngle = 0)
        {
            this.center = center;
            this.nodeSize = nodeSize;
        }

        public GridNodeBase GetNode(int x, int z)
        {
            return x < 0 || z < 0 || x >= width || z >= depth ? null : nodes[z * width + x];
        }

        public void GetNodes(Action<GraphNode> action)
        {
            foreach (GridNodeBase node in nodes)
            {
                action(node);
            }
        }

        public void CalculateConnections(GridNodeBase node)
        {
        }
    }

    public class AstarData
    {
        public GridGraph gridGraph = new GridGraph();
        public NavGraph[] graphs;

        public AstarData()
        {
            graphs = new NavGraph[] { gridGraph };
        }
    }
}

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public Pathfinding.AstarData data = new Pathfinding.AstarData();

    void Awake()
    {
        active = this;
    }

    void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }

    public void Scan()
    {
    }

    public void UpdateGraphs(Bounds bounds, float delay)
    {
    }

    /// <summary>
    /// The work item runs at once, inside this call; AstarPath queues it and runs it later, at a
    /// point where pathfinding is paused.
    /// </summary>
    public void AddWorkItem(Pathfinding.AstarWorkItem item)
    {
        item.update(item);
    }
}
