using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public Image joystickImage;
    public float joystickRange;
    public bool touched;
    public bool stickRun;

    private float _range
    {
        get
        {
            return joystickRange / rangeMod;
        }
    }

    private float rangeMod = 1f;

    RectTransform axisObject;
    RectTransform joystickObject;

    RightPanel RP;

    public Vector2 InputDirection = Vector2.zero;

    void Start()
    {
        joystickObject = joystickImage.transform.parent.GetComponent<RectTransform>();
        axisObject = joystickObject.transform.parent.GetComponent<RectTransform>();

        joystickObject.anchoredPosition = Vector3.zero;
        joystickImage.color = Color.clear;
        axisObject.GetComponent<Image>().enabled = false;

        RP = FindObjectOfType<RightPanel>();
    }

    public void ChangeRange(float value)
    {
        // The value is clamped to 0..1, so _range only ever grows. A value of 0 makes _range
        // infinite, and every drag then reads as zero.
        rangeMod = Mathf.Clamp01(value);
    }

    public virtual void OnDrag(PointerEventData ped)
    {        
        Vector2 position = Vector2.zero;

        if(RectTransformUtility.ScreenPointToLocalPointInRectangle(axisObject, ped.position, ped.pressEventCamera, out position))
        {
            position.x = position.x / _range;
            position.y = position.y / _range;

            // Doubling means a touch at half of _range gives 1. For example, with _range 100, a
            // touch at x 50 gives x 1.
            float x = (axisObject.pivot.x == 1) ? position.x * 2 : position.x * 2;
            float y = (axisObject.pivot.y == 1) ? position.y * 2 : position.y * 2;

            InputDirection.x = x;
            InputDirection.y = y;

            // This is checked before normalizing, because afterwards the magnitude is at most 1.
            if (stickRun && InputDirection.magnitude > 1.7f)
            {
                RP.panelPress = true;
            }
            
            if (InputDirection.magnitude > 1)
            {
                InputDirection.Normalize();
            }
            else
            {
                if(stickRun)RP.panelPress = false;
            }

            // The knob sits at _range/2 along the direction while running, and at _range/3
            // otherwise.
            joystickObject.anchoredPosition = new Vector3(InputDirection.x * (_range /(stickRun && RP.panelPress? 2:3)), InputDirection.y * (_range / (stickRun && RP.panelPress ? 2 : 3)));
        }
    }

    public virtual void OnPointerDown(PointerEventData ped)
    {
        joystickImage.color = Color.grey;
        axisObject.GetComponent<Image>().enabled = true;
        touched = true;
        // This applies input on first contact without waiting for a drag.
        OnDrag(ped);
    }

    public virtual void OnPointerUp(PointerEventData ped)
    {
        joystickObject.anchoredPosition = Vector3.zero;
        joystickImage.color = Color.clear;
        axisObject.GetComponent<Image>().enabled = false;
        InputDirection = Vector3.zero;
        touched = false;
        // Releasing always ends the run press.
        RP.panelPress = false;
    }
}
