// Stand-in for SFPolygon (Super Fast Soft Shadows package): a shadow caster that keeps the outline copied from a collider, headless.
using UnityEngine;

public class SFPolygon : MonoBehaviour
{
    public float _lightPenetration;
    public Vector2[] verts = new Vector2[0];

    public void _CopyVertsFromCollider(Vector2[] points, Vector2 offset)
    {
        verts = new Vector2[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            verts[i] = points[i] + offset;
        }
    }
}
