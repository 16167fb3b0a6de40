/*
 * Mouse handler on one arm of the scale gizmo that turns pointer drags into scale offsets for its
 * InEditor_DragAxisScale.
 */
using UnityEngine;

public class InEditor_DragAxisScaleHandler : MonoBehaviour
{
    Vector2 defDelta = Vector2.zero;
    public InEditor_DragAxisScale Axis;
    public bool AxisX;
    public bool AxisY;

    void OnMouseOver()
    {
        Axis.AxisColor(AxisX, AxisY);
    }

    void OnMouseDown()
    {
        // Grab offset from the handle's centre, subtracted during the drag so the offset starts at
        // zero at the press point.
        defDelta = (Vector2)(Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position);
        Axis.SelectAxis(AxisX, AxisY);
    }

    void OnMouseExit()
    {
        Axis.AxisColor(false, false);
    }

    void OnMouseUp()
    {
        Axis.SelectAxis(false, false);
    }

    void OnMouseDrag()
    {
        Vector2 dragDirection = Vector2.zero;
        if (Input.GetMouseButton(0))
        {
            dragDirection = (Vector2)(Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position - (Vector3)defDelta);
        }
        // A Y-only arm zeroes x and an X-only arm zeroes y. The combined arm averages both
        // components so scaling is uniform: a drag of (2, 1) becomes (1.5, 1.5).
        if (!AxisX)
        {
            dragDirection.x = 0;
        }
        else if (!AxisY)
        {
            dragDirection.y = 0;
        }
        else
        {
            float resScale = (dragDirection.x + dragDirection.y) / 2;
            dragDirection.x = resScale;
            dragDirection.y = resScale;
        }
        Axis.ScaleObjects(dragDirection);
    }
}
