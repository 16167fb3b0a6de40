// Stand-in for InControl.BindingSource and its key / mouse / device kinds (InControl package), read from UnityEngine.Input.
using System;
using UnityEngine;

namespace InControl
{
    public abstract class BindingSource
    {
        public abstract string Name { get; }

        public abstract BindingSourceType BindingSourceType { get; }

        // Held now / held on the frame before, worked out from this frame's down and up edges.
        internal abstract bool HeldNow();

        internal abstract bool HeldBefore();

        internal abstract string Serialize();

        internal static BindingSource Deserialize(string text)
        {
            if (text.Length < 3 || text[1] != ':')
            {
                return null;
            }
            string name = text.Substring(2);
            switch (text[0])
            {
                case 'K':
                    Key key;
                    return Enum.TryParse(name, out key) ? new KeyBindingSource(key) : null;
                case 'M':
                    Mouse button;
                    return Enum.TryParse(name, out button) ? new MouseBindingSource(button) : null;
                case 'D':
                    InputControlType control;
                    return Enum.TryParse(name, out control) ? new DeviceBindingSource(control) : null;
            }
            return null;
        }

        public override bool Equals(object obj)
        {
            BindingSource other = obj as BindingSource;
            return !ReferenceEquals(other, null) && other.Serialize() == Serialize();
        }

        public override int GetHashCode()
        {
            return Serialize().GetHashCode();
        }

        public static bool operator ==(BindingSource a, BindingSource b)
        {
            if (ReferenceEquals(a, null))
            {
                return ReferenceEquals(b, null);
            }
            return a.Equals(b);
        }

        public static bool operator !=(BindingSource a, BindingSource b)
        {
            return !(a == b);
        }
    }

    public class KeyBindingSource : BindingSource
    {
        public Key Control;

        public KeyBindingSource(Key key)
        {
            Control = key;
        }

        internal static KeyCode ToKeyCode(Key key)
        {
            KeyCode code;
            // Keys are matched to Unity KeyCodes by enum name alone, so a Key with no KeyCode of
            // the same name becomes KeyCode.None and never reads as held; InControl maps keys
            // through its own table.
            return Enum.TryParse(key.ToString(), out code) ? code : KeyCode.None;
        }

        public override string Name
        {
            get { return Control.ToString(); }
        }

        public override BindingSourceType BindingSourceType
        {
            get { return BindingSourceType.KeyBindingSource; }
        }

        internal override bool HeldNow()
        {
            return Input.GetKey(ToKeyCode(Control));
        }

        internal override bool HeldBefore()
        {
            KeyCode code = ToKeyCode(Control);
            return (Input.GetKey(code) && !Input.GetKeyDown(code)) || Input.GetKeyUp(code);
        }

        internal override string Serialize()
        {
            return "K:" + Control;
        }
    }

    public class MouseBindingSource : BindingSource
    {
        public Mouse Control;

        public MouseBindingSource(Mouse button)
        {
            Control = button;
        }

        int ButtonIndex
        {
            // Every Mouse value other than the left and right buttons reads as the middle button
            // here, though InControl also binds further buttons, the scroll wheel and pointer
            // movement.
            get { return Control == Mouse.LeftButton ? 0 : Control == Mouse.RightButton ? 1 : 2; }
        }

        public override string Name
        {
            get { return Control == Mouse.LeftButton ? "Left Mouse Button" : Control == Mouse.RightButton ? "Right Mouse Button" : "Middle Mouse Button"; }
        }

        public override BindingSourceType BindingSourceType
        {
            get { return BindingSourceType.MouseBindingSource; }
        }

        internal override bool HeldNow()
        {
            return Control != Mouse.None && Input.GetMouseButton(ButtonIndex);
        }

        internal override bool HeldBefore()
        {
            if (Control == Mouse.None)
            {
                return false;
            }
            int b = ButtonIndex;
            return (Input.GetMouseButton(b) && !Input.GetMouseButtonDown(b)) || Input.GetMouseButtonUp(b);
        }

        internal override string Serialize()
        {
            return "M:" + Control;
        }
    }

    public class DeviceBindingSource : BindingSource
    {
        public InputControlType Control;

        public DeviceBindingSource(InputControlType control)
        {
            Control = control;
        }

        public override string Name
        {
            get { return Control.ToString(); }
        }

        public override BindingSourceType BindingSourceType
        {
            get { return BindingSourceType.DeviceBindingSource; }
        }

        internal override bool HeldNow()
        {
            // This stub always reads the active device rather than the device the binding is
            // evaluated for.
            return InputManager.ActiveDevice.GetControl(Control).IsPressed;
        }

        internal override bool HeldBefore()
        {
            InputControl c = InputManager.ActiveDevice.GetControl(Control);
            return (c.IsPressed && !c.WasPressed) || c.WasReleased;
        }

        internal override string Serialize()
        {
            return "D:" + Control;
        }
    }
}
