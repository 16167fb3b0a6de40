/*
 * Holds state for the rotation gizmo: it tints its sprite by whether rotation is active, copies
 * that flag into the manager's AxisRot, and passes drag angles to the manager.
 */
using UnityEngine;

public class InEditor_DragAxisRot : MonoBehaviour
{
    public Color colEnabled = Color.white;
    public Color colDisabled = Color.grey;

    public bool rotAxis;

    public SpriteRenderer sr_Axis;

    void OnEnable()
    {
        AxisColor(rotAxis);
    }

    public void RotateObjects(float angle)
    {
        InEditor_Manager.Instance.RotateSelectedObjects(angle);
    }

    public void AxisColor(bool active)
    {
        sr_Axis.color = (active ? colEnabled : colDisabled);
    }

    /// <summary>
    /// Unlike AxisColor, this also updates the manager flag.
    /// </summary>
    public void SelectAxis(bool active)
    {
        rotAxis = active;
        InEditor_Manager.Instance.AxisRot = active;
        AxisColor(rotAxis);
    }
}
