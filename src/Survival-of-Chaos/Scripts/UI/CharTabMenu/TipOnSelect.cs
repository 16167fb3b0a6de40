/*
 * Each frame compares the EventSystem's selected object with this one and shows or hides the tip
 * only when that changes, with shown holding the last state. Hiding disables TipsManager only
 * while its current tip is this one, so another object's tip is left alone; disabling the object
 * hides its tip too.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// Shows its tip through TipsManager while its object is the selected UI object.
public class TipOnSelect : MonoBehaviour
{
    public string text_EN;
    public string text_RU;
    public bool left;
    public bool showBG = true;
    public Vector2 customOffset;
    public Vector2 customSize;

    bool shown;
    bool hasTempVector;
    Vector2 tempVector;

    public string Text
    {
        // A saved lang of 1 gives text_RU; any other value, including the default 0, gives
        // text_EN.
        get { return FileBasedPrefs.GetInt("lang", 0) == 1 ? text_RU : text_EN; }
    }

    // the tip position is worked out once; a new resolution asks for it again
    public void ResetTempVector()
    {
        hasTempVector = false;
    }

    Vector2 TipPosition()
    {
        if (!hasTempVector)
        {
            tempVector = (Vector2)transform.position + customOffset;
            hasTempVector = true;
        }
        return tempVector;
    }

    void Update()
    {
        bool selected = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
        if (selected && !shown)
            ShowTip();
        else if (!selected && shown)
            HideTip();
    }

    public void ShowTip()
    {
        // Without a TipsManager, shown stays false, so Update tries again every frame while the
        // object stays selected.
        if (!TipsManager.Instance) return;
        shown = true;
        TipsManager.Instance.OnObjectSelected(TipPosition(), this, Text, left, showBG, customSize);
    }

    public void HideTip()
    {
        shown = false;
        if (TipsManager.Instance && TipsManager.Instance.currentSelected == this)
            TipsManager.Instance.Disable();
    }

    void OnDisable()
    {
        if (shown)
            HideTip();
    }
}
