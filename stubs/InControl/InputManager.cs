// Stand-in for InControl.InputManager / InputDevice / InputControl / TwoAxisInputControl (InControl package): no gamepad is attached, so the active device is a null device whose controls are never pressed.
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        static readonly InputDevice nullDevice = new InputDevice("None");

        public static InputDevice ActiveDevice
        {
            get { return nullDevice; }
        }
    }

    public class InputDevice
    {
        public string Name;
        public TwoAxisInputControl RightStick = new TwoAxisInputControl();

        readonly InputControl idle = new InputControl();

        public InputDevice(string name)
        {
            Name = name;
        }

        public InputControl GetControl(InputControlType controlType)
        {
            return idle;
        }
    }

    public class InputControl
    {
        public bool IsPressed;
        public bool WasPressed;
        public bool WasReleased;
    }

    public class TwoAxisInputControl
    {
        public Vector2 Value;

        public float X
        {
            get { return Value.x; }
        }

        public float Y
        {
            get { return Value.y; }
        }

        public static implicit operator Vector2(TwoAxisInputControl control)
        {
            return control.Value;
        }
    }
}
