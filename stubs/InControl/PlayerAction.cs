// Stand-in for InControl.PlayerAction and PlayerTwoAxisAction (InControl package): pressed state from the bound keys, mouse buttons and gamepad controls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public class PlayerAction
    {
        public readonly string Name;

        internal readonly List<BindingSource> bindings = new List<BindingSource>();
        internal readonly List<BindingSource> defaultBindings = new List<BindingSource>();
        readonly PlayerActionSet owner;

        internal PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            this.owner = owner;
        }

        public ReadOnlyCollection<BindingSource> Bindings
        {
            get
            {
                owner.UpdateIfNeeded();
                return bindings.AsReadOnly();
            }
        }

        public bool IsPressed
        {
            get
            {
                owner.UpdateIfNeeded();
                return AnyHeld(true);
            }
        }

        public bool WasPressed
        {
            get { return IsPressed && !AnyHeld(false); }
        }

        public bool WasReleased
        {
            get { return !IsPressed && AnyHeld(false); }
        }

        public float Value
        {
            // Value is only 1 or 0 here, taken from the pressed state; InControl gives analog
            // bindings such as sticks and triggers fractional values.
            get { return IsPressed ? 1f : 0f; }
        }

        public bool IsListeningForBinding
        {
            get
            {
                owner.UpdateIfNeeded();
                return owner.listeningAction == this;
            }
        }

        bool AnyHeld(bool now)
        {
            foreach (BindingSource binding in bindings)
            {
                if (now ? binding.HeldNow() : binding.HeldBefore())
                {
                    return true;
                }
            }
            return false;
        }

        void AddDefault(BindingSource binding)
        {
            if (!defaultBindings.Contains(binding))
            {
                defaultBindings.Add(binding);
            }
            if (!bindings.Contains(binding))
            {
                bindings.Add(binding);
            }
        }

        public void AddDefaultBinding(Key key)
        {
            AddDefault(new KeyBindingSource(key));
        }

        public void AddDefaultBinding(Mouse button)
        {
            AddDefault(new MouseBindingSource(button));
        }

        public void AddDefaultBinding(InputControlType control)
        {
            AddDefault(new DeviceBindingSource(control));
        }

        public void ListenForBinding()
        {
            ListenForBindingReplacing(null);
        }

        public void ListenForBindingReplacing(BindingSource binding)
        {
            // Started now, so a key pressed on this same frame is not taken.
            owner.UpdateIfNeeded();
            owner.listeningAction = this;
            owner.listeningReplace = binding;
        }

        public void StopListeningForBinding()
        {
            if (owner.listeningAction == this)
            {
                owner.listeningAction = null;
                owner.listeningReplace = null;
            }
        }

        internal void SetListenedBinding(BindingSource found, BindingSource replace)
        {
            if (owner.ListenOptions.UnsetDuplicateBindingsOnSet)
            {
                foreach (PlayerAction other in owner.Actions)
                {
                    if (other != this)
                    {
                        other.bindings.Remove(found);
                    }
                }
            }
            if (bindings.Contains(found))
            {
                return;
            }
            int index = replace == null ? -1 : bindings.IndexOf(replace);
            if (index >= 0)
            {
                bindings[index] = found;
                return;
            }
            bindings.Add(found);
            uint max = owner.ListenOptions.MaxAllowedBindings;
            while (max > 0 && bindings.Count > max)
            {
                bindings.RemoveAt(0);
            }
        }
    }

    public class PlayerTwoAxisAction
    {
        readonly PlayerAction negativeX, positiveX, negativeY, positiveY;

        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            this.negativeX = negativeX;
            this.positiveX = positiveX;
            this.negativeY = negativeY;
            this.positiveY = positiveY;
        }

        public float X
        {
            // Because each side's Value is 1 or 0 in this stub, X and Y are only -1, 0 or 1;
            // InControl's two-axis action carries analog amounts.
            get { return positiveX.Value - negativeX.Value; }
        }

        public float Y
        {
            get { return positiveY.Value - negativeY.Value; }
        }

        public Vector2 Value
        {
            get { return new Vector2(X, Y); }
        }

        public static implicit operator Vector2(PlayerTwoAxisAction action)
        {
            return action.Value;
        }
    }
}
