/*
 * Builds a line mesh on enable that draws a grid of unit cells on the XZ plane, GridSize lines
 * each way, and gives it to the sibling MeshFilter for the MeshRenderer to draw.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class GridOverlay : MonoBehaviour
{
    public int GridSize;

    void OnEnable()
    {
        MeshFilter mf = gameObject.GetComponent<MeshFilter>();

        Mesh mesh = new Mesh();

        List<Vector3> vertices = new List<Vector3>();
        List<int> indices = new List<int>();

        // Each pass adds four vertices and two segments, one along Z at x = i and one along X at z
        // = i; with GridSize 3 that gives 12 vertices and lines at 0, 1 and 2, with no line at 3.
        for (int i = 0; i < GridSize; i++)
        {
            vertices.Add(new Vector3(i, 0, 0));
            vertices.Add(new Vector3(i, 0, GridSize));

            indices.Add(i * 4);
            indices.Add(i * 4 + 1);

            vertices.Add(new Vector3(0, 0, i));
            vertices.Add(new Vector3(GridSize, 0, i));

            indices.Add(i * 4 + 2);
            indices.Add(i * 4 + 3);
        }

        mesh.vertices = vertices.ToArray();
        mesh.SetIndices(indices.ToArray(), MeshTopology.Lines, 0);

        mf.mesh = mesh;

        MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
    }
}
