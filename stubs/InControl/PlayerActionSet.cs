// Stand-in for InControl.PlayerActionSet (InControl package): named actions read from UnityEngine.Input each frame, binding listen, save/load of bindings.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using UnityEngine;

namespace InControl
{
    public class PlayerActionSet
    {
        public BindingListenOptions ListenOptions = new BindingListenOptions();

        readonly List<PlayerAction> actions = new List<PlayerAction>();
        readonly List<PlayerTwoAxisAction> twoAxisActions = new List<PlayerTwoAxisAction>();
        BindingSourceType lastInputType = BindingSourceType.None;
        int lastUpdateFrame = -1;

        internal PlayerAction listeningAction;
        internal BindingSource listeningReplace;

        public ReadOnlyCollection<PlayerAction> Actions
        {
            get { return actions.AsReadOnly(); }
        }

        public BindingSourceType LastInputType
        {
            get
            {
                UpdateIfNeeded();
                return lastInputType;
            }
        }

        public InputDevice ActiveDevice
        {
            get { return InputManager.ActiveDevice; }
        }

        protected PlayerAction CreatePlayerAction(string name)
        {
            PlayerAction action = new PlayerAction(name, this);
            actions.Add(action);
            return action;
        }

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            PlayerTwoAxisAction action = new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);
            twoAxisActions.Add(action);
            return action;
        }

        // Runs once per frame, on the first read: takes a pending listened binding and notes the last used input kind.
        internal void UpdateIfNeeded()
        {
            if (lastUpdateFrame == Time.frameCount)
            {
                return;
            }
            lastUpdateFrame = Time.frameCount;
            if (listeningAction != null)
            {
                ListenForKey();
            }
            foreach (PlayerAction action in actions)
            {
                foreach (BindingSource binding in action.bindings)
                {
                    if (binding.HeldNow())
                    {
                        lastInputType = binding.BindingSourceType;
                    }
                }
            }
        }

        /// <summary>
        /// Only keyboard keys are listened for, and IncludeUnknownControllers is never read;
        /// InControl also takes mouse buttons and controller inputs when the listen options include
        /// them.
        /// </summary>
        void ListenForKey()
        {
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (key == Key.None || !Input.GetKeyDown(KeyBindingSource.ToKeyCode(key)))
                {
                    continue;
                }
                PlayerAction action = listeningAction;
                BindingSource found = new KeyBindingSource(key);
                if (ListenOptions.OnBindingFound != null && !ListenOptions.OnBindingFound(action, found))
                {
                    action.StopListeningForBinding();
                    return;
                }
                action.SetListenedBinding(found, listeningReplace);
                action.StopListeningForBinding();
                return;
            }
        }

        public string Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (PlayerAction action in actions)
            {
                List<string> parts = new List<string>();
                foreach (BindingSource binding in action.bindings)
                {
                    parts.Add(binding.Serialize());
                }
                sb.Append(action.Name).Append('=').Append(string.Join(";", parts)).Append('\n');
            }
            return sb.ToString();
        }

        public void Load(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            foreach (string line in data.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq <= 0)
                {
                    continue;
                }
                PlayerAction action = actions.Find(a => a.Name == line.Substring(0, eq));
                if (action == null)
                {
                    continue;
                }
                action.bindings.Clear();
                foreach (string part in line.Substring(eq + 1).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    BindingSource binding = BindingSource.Deserialize(part);
                    if (binding != null)
                    {
                        action.bindings.Add(binding);
                    }
                }
            }
        }

        public void Reset()
        {
            foreach (PlayerAction action in actions)
            {
                action.bindings.Clear();
                action.bindings.AddRange(action.defaultBindings);
            }
        }

        public void Destroy()
        {
            listeningAction = null;
            listeningReplace = null;
        }
    }

    public class BindingListenOptions
    {
        public bool IncludeUnknownControllers;
        public uint MaxAllowedBindings;
        public bool UnsetDuplicateBindingsOnSet;
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
    }
}
