/*
 * Mouse handler for the rotation ring: hovering tints it, press and release turn rotation on and
 * off, and each drag frame sends the signed angle from the handle's right vector to the pointer
 * offset.
 */
using UnityEngine;

public class InEditor_DragAxisRotHandler : MonoBehaviour
{
    private float startAngleFromTarget;
    public InEditor_DragAxisRot Axis;

    void OnMouseOver()
    {
        Axis.AxisColor(true);
    }

    void OnMouseDown()
    {
        startAngleFromTarget = Vector2.SignedAngle(transform.right, (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition));
        Debug.Log("ANGLE: "+startAngleFromTarget);
        Axis.SelectAxis(true);
    }

    void OnMouseExit()
    {
        Axis.AxisColor(false);
    }

    void OnMouseUp()
    {
        Axis.SelectAxis(false);
    }

    void OnMouseDrag()
    {
        float angle = 0;
        if (Input.GetMouseButton(0))
        {
            // SignedAngle returns degrees from -180 to 180, positive when counter-clockwise from
            // transform.right.
            angle = Vector2.SignedAngle(transform.right,(Vector2)(Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position));
        }
        Debug.Log("RESULT ANGLE: " + angle);

        // Angles of 0.1 degrees or less are not sent, so a still pointer causes no rotation.
        if (Mathf.Abs(angle) > 0.1f)
        {
            Axis.RotateObjects(angle);
        }
    }
}
