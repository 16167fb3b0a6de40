/*
 * Draws the drag-selection rectangle as one quad mesh with a looping outline, both using the given
 * material. CreateMesh replaces any earlier zone with a new game object, DestroyMesh removes it,
 * and HasMesh reports whether one is alive.
 */
using UnityEngine;

public class InEditor_SelectorZone : MonoBehaviour
{
    /// <summary>
    /// Static, so only one selection zone exists at a time, shared by the whole class.
    /// </summary>
    private static Mesh mesh;
    private static MeshRenderer meshRenderer;

    public static bool HasMesh
    {
        get
        {
            // Unity's overloaded equality makes a destroyed renderer compare equal to null, so
            // this turns false once the holder is destroyed, even though the field is never
            // cleared.
            return meshRenderer != null;
        }
    }

    public static void CreateMesh(Vector2 startPoint, Vector2 endPoint, Material material)
    {
        Vector3[] vertices = new Vector3[4];
        Vector2[] uv = new Vector2[4];
        int[] triangles = new int[6];

        // Corners run end-start, end-end, start-end, start-start at z = -5, and the triangles
        // 0-1-2 and 0-2-3 share the 0-2 diagonal.
        vertices[3] = new Vector3(startPoint.x, startPoint.y, -5);
        vertices[2] = new Vector3(startPoint.x, endPoint.y, -5);
        vertices[1] = new Vector3(endPoint.x, endPoint.y, -5);
        vertices[0] = new Vector3(endPoint.x, startPoint.y, -5);

        // UVs reuse the world coordinates; the Vector2 conversion drops z.
        uv[3] = new Vector3(startPoint.x, startPoint.y, -5);
        uv[2] = new Vector3(startPoint.x, endPoint.y, -5);
        uv[1] = new Vector3(endPoint.x, endPoint.y, -5);
        uv[0] = new Vector3(endPoint.x, startPoint.y, -5);

        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;

        triangles[3] = 0;
        triangles[4] = 2;
        triangles[5] = 3;

        // The old holder is destroyed before the new one is built, so two zones are never kept.
        if (HasMesh)
        {
            Destroy(meshRenderer.gameObject);
        }
        mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;

        GameObject mr_holder = new GameObject("Selection zone", typeof(MeshFilter), typeof(MeshRenderer), typeof(LineRenderer));

        mr_holder.GetComponent<MeshFilter>().mesh = mesh;
        meshRenderer = mr_holder.GetComponent<MeshRenderer>();
        meshRenderer.material = material;
        meshRenderer.receiveShadows = false;
        // The outline reuses the four quad corners, and loop joins the last corner back to the
        // first.
        mr_holder.GetComponent<LineRenderer>().positionCount = 4;
        mr_holder.GetComponent<LineRenderer>().SetPositions(vertices);
        mr_holder.GetComponent<LineRenderer>().material = material;
        mr_holder.GetComponent<LineRenderer>().loop = true;
        mr_holder.GetComponent<LineRenderer>().startWidth = 0.1f;
        mr_holder.GetComponent<LineRenderer>().endWidth = 0.1f;
    }

    public static void UpdateMesh()
    {
    }

    public static void DestroyMesh()
    {
        if(HasMesh)
        {
            Destroy(meshRenderer.gameObject);
        }
    }
}
