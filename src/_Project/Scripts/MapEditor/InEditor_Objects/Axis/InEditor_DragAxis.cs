/*
 * Holds state for the move gizmo: which axes are active, the tint of the X, Y and combined
 * sprites, and drag offsets that it scales by sensitivity and sends to the manager. Handlers call
 * SelectAxis on press and release, and AxisColor on hover.
 */
using UnityEngine;

public class InEditor_DragAxis : MonoBehaviour
{
    public Color colEnabled = Color.white;
    public Color colDisabled = Color.grey;
    public float sensitivity=5;

    public bool AxisX;
    public bool AxisY;

    public SpriteRenderer sr_AxisX;
    public SpriteRenderer sr_AxisY;
    public SpriteRenderer sr_AxisXY;

    void OnEnable()
    {
        AxisColor(AxisX, AxisY);
    }

    public void DragObjects(Vector2 direction)
    {
        InEditor_Manager.Instance.DragSelectedObjects(direction*sensitivity);
    }

    public void AxisColor(bool x, bool y)
    {
        sr_AxisX.color = (x ? colEnabled : colDisabled);
        sr_AxisY.color = (y ? colEnabled : colDisabled);

        // The combined sprite lights only when both axes are on.
        sr_AxisXY.color = (x & y ? colEnabled : colDisabled);

        // Uses the stored fields, not the arguments, so hover tints leave AxisDrag unchanged and
        // only SelectAxis updates it.
        InEditor_Manager.Instance.AxisDrag = (AxisX || AxisY);
    }

    public void SelectAxis(bool x,bool y)
    {
        AxisX = x;
        AxisY = y;
        AxisColor(x,y);
    }
}
