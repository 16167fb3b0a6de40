/*
 * Runs an A* search over a bool grid where true marks a walkable cell and returns the cells from
 * start to target. FindPath seeds the open list with the start, repeatedly expands the lowest-F
 * node, and gets walkable neighbours from GetNeighbours as new Node objects carrying step cost and
 * a Manhattan estimate. GetPathForNode then walks parent links back to the start. All working
 * lists are static fields shared by every call, so searches must not overlap.
 * GetLastTargetPosition separately remembers the latest walkable target in shared static state.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class PathFinding
{
    /// <summary>
    /// Returns null when the open list empties before the target is reached, and a two-point
    /// start/target list when the search gives up early.
    /// </summary>
    public static List<Vector2> FindPath(bool[,] field, Vector2 startPoint, Vector2 targetPoint, bool limited = true, bool debug = false)
    {
        closed = new List<Node>();
        opened = new List<Node>();

        // Both points are rounded to whole cells so the equality test against grid positions can
        // match: (2.6, 3.4) becomes (3, 3).
        startPoint = new Vector2(Mathf.RoundToInt(startPoint.x), Mathf.RoundToInt(startPoint.y));

        targetPoint = new Vector2(Mathf.RoundToInt(targetPoint.x), Mathf.RoundToInt(targetPoint.y));

        start = new Node(startPoint, 0, GetDistance(startPoint, targetPoint), null);

        opened.Add(start);


        while (opened.Count > 0)
        {
            // Sorts the whole open list on each pass to take the lowest F = G + H; among equal F
            // values the earliest added node wins.
            current = opened.OrderBy(node => node.F).First();

            if (current.position == targetPoint)
            {
                return current.GetPathForNode();
            }

            opened.Remove(current);
            closed.Add(current);


            // Gives up after 51 nodes are closed, or when start and target are over sqrt(80) cells
            // apart: an offset of (8, 4) has squared length 80 and still searches, (8, 5) gives 89
            // and does not. The distance test never changes, so a far target returns right after
            // the start node is expanded.
            if (closed.Count > 50 || (startPoint - targetPoint).sqrMagnitude > 80)
            {
                List<Vector2> waypoints = new List<Vector2>();
                waypoints.Add(startPoint);
                waypoints.Add(targetPoint);
                return waypoints;
            }


            nodes = GetNeighbours(current, targetPoint, field);

            int count = nodes.Count;

            if (nodes != null && count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // Cells already expanded are never reopened.
                    if (closed.Where(node => node.position == nodes[i].position).Count() > 0)
                    {
                        continue;
                    }

                    openNode = opened.Where(node => node.position == nodes[i].position).FirstOrDefault();

                    if (openNode == null)
                    {
                        opened.Add(nodes[i]);
                    }
                    else
                    {
                        // A cheaper route to a cell already in the open list moves that node under
                        // the current node and lowers its G.
                        if (openNode.G > nodes[i].G)
                        {
                            openNode.parent = current;
                            openNode.G = nodes[i].G;
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the rounded target when it lies inside the field and is walkable, remembering it;
    /// otherwise returns the last remembered one, which starts at (0, 0).
    /// </summary>
    public static Vector2 GetLastTargetPosition(bool[,] field, Vector2 targetPoint)
    {
        targetPoint = new Vector2(Mathf.RoundToInt(targetPoint.x), Mathf.RoundToInt(targetPoint.y));

        if (targetPoint.x >= 0 && targetPoint.y >= 0 && targetPoint.x < field.GetLength(0) && targetPoint.y < field.GetLength(1))
        {
            if (field[(int)targetPoint.x, (int)targetPoint.y])
            {
                oldPosition = targetPoint;
            }
        }

        return oldPosition;
    }

    /// <summary>
    /// Manhattan distance truncated to int: (1, 2) to (4, 0) gives 3 + 2 = 5.
    /// </summary>
    private static int GetDistance(Vector2 from, Vector2 to)
    {
        return (int)(Mathf.Abs(from.x - to.x) + Mathf.Abs(from.y - to.y));
    }

    private static List<Node> GetNeighbours(Node node, Vector2 target, bool[,] field)
    {
        List<Node> neighbours = new List<Node>();

        // Set when any cell in the 3x3 block around the node is blocked; the > 0 tests leave row
        // and column 0 out of this check.
        bool nearDigString = false;

        for(int x = -1; x <= 1; x++)
        {
            for(int y = -1; y <= 1; y++)
            {
                if(node.position.x + x > 0 && node.position.x + x < field.GetLength(0) && node.position.y + y > 0 && node.position.y + y < field.GetLength(1))
                {
                    if(!field[(int)node.position.x + x, (int)node.position.y + y])
                    {
                        nearDigString = true;
                        break;
                    }
                }
            }
        }

        var potentialNeighbours = new Vector2[0];

        // Next to a blocked cell only the four straight moves are offered, so paths do not cut
        // diagonally past obstacles; in open areas the four diagonals are added.
        if(nearDigString)
        {
            potentialNeighbours = new Vector2[]
            {
                new Vector2(node.position.x + 1, node.position.y),
                new Vector2(node.position.x - 1, node.position.y),
                new Vector2(node.position.x, node.position.y + 1),
                new Vector2(node.position.x, node.position.y - 1)
            };
        }
        else
        {
            potentialNeighbours = new Vector2[]
            {
                new Vector2(node.position.x + 1, node.position.y),
                new Vector2(node.position.x - 1, node.position.y),
                new Vector2(node.position.x, node.position.y + 1),
                new Vector2(node.position.x, node.position.y - 1),
                new Vector2(node.position.x + 1, node.position.y + 1),
                new Vector2(node.position.x - 1, node.position.y - 1),
                new Vector2(node.position.x - 1, node.position.y + 1),
                new Vector2(node.position.x + 1, node.position.y - 1)
            };
        }

        for (int i = 0; i < potentialNeighbours.Length; i++)
        {
            if (potentialNeighbours[i].x < 0 || potentialNeighbours[i].x >= field.GetLength(0) || potentialNeighbours[i].y < 0 || potentialNeighbours[i].y >= field.GetLength(1))
            {
                continue;
            }

            if (field[(int)potentialNeighbours[i].x, (int)potentialNeighbours[i].y])
            {
                // Every move, straight or diagonal, adds 1 to G.
                Node newNode = new Node(potentialNeighbours[i], node.G + 1, GetDistance(potentialNeighbours[i], target), node);
                neighbours.Add(newNode);
            }
        }

        return neighbours;

    }

    /// <summary>
    /// Search state shared by all calls and rebuilt at the start of each FindPath.
    /// </summary>
    private static List<Node> closed;
    private static List<Node> opened;
    private static List<Node> nodes;
    private static Node start;
    private static Node current;
    private static Node openNode;
    /// <summary>
    /// Last walkable target kept between GetLastTargetPosition calls.
    /// </summary>
    private static Vector2 oldPosition;
}

/// <summary>
/// Search node: G counts steps from the start, H is the estimate to the target, and parent is the
/// previous cell on the best known route.
/// </summary>
internal class Node
{
    public Node(Vector2 position, float G, float H, Node parent)
    {
        this.position = position;
        this.G = G;
        this.H = H;
        this.parent = parent;
    }

    public float F
    {
        get
        {
            return (G + H);
        }
    }


    public Node parent;
    public Vector2 position;

    public float G;
    public float H;

    /// <summary>
    /// Collects positions from this node back through its parents, then reverses them so the list
    /// runs from the start to this node.
    /// </summary>
    public List<Vector2> GetPathForNode()
    {
        List<Vector2> listToReturn = new List<Vector2>();

        Node pathNode = this;

        while(pathNode != null)
        {
            listToReturn.Add(pathNode.position);

            pathNode = pathNode.parent;
        }

        listToReturn.Reverse();

        return listToReturn;
    }

}
