// Stand-in for UnityEngine.Animator (Unity engine): parameters kept; a small state machine driven by host hooks.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public struct AnimatorStateInfo
    {
        internal string name;
        public int shortNameHash;
        public int fullPathHash;
        public float normalizedTime;
        public float length;
        public bool loop;
        public float speed;

        public bool IsName(string n)
        {
            return n == name || n == "Base Layer." + name;
        }

        public bool IsTag(string tag)
        {
            return false;
        }
    }

    // Also holds the host's state hooks, so every Animator sharing the controller (clones too) shares them.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        internal readonly Dictionary<string, List<StateMachineBehaviour>> behaviours = new Dictionary<string, List<StateMachineBehaviour>>();
        internal readonly Dictionary<string, List<string>> events = new Dictionary<string, List<string>>();
        internal readonly Dictionary<string, object> eventArgs = new Dictionary<string, object>();
        internal readonly Dictionary<string, float> lengths = new Dictionary<string, float>();
        internal readonly Dictionary<string, string> triggerStates = new Dictionary<string, string>();
        internal readonly Dictionary<string, string> boolStates = new Dictionary<string, string>();
        internal readonly Dictionary<string, string> intStates = new Dictionary<string, string>();
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private string state;
        private float stateTime;

        public RuntimeAnimatorController runtimeAnimatorController;

        private RuntimeAnimatorController Hooks
        {
            get
            {
                if (runtimeAnimatorController == null) runtimeAnimatorController = new RuntimeAnimatorController { name = name };
                return runtimeAnimatorController;
            }
        }

        private Dictionary<string, List<StateMachineBehaviour>> behaviours { get { return Hooks.behaviours; } }
        private Dictionary<string, List<string>> events { get { return Hooks.events; } }
        private Dictionary<string, float> lengths { get { return Hooks.lengths; } }
        private Dictionary<string, string> triggerStates { get { return Hooks.triggerStates; } }
        private Dictionary<string, string> boolStates { get { return Hooks.boolStates; } }
        public float speed = 1f;
        public bool applyRootMotion;
        public bool keepAnimatorControllerStateOnDisable;
        public AnimatorUpdateMode updateMode;
        public AnimatorCullingMode cullingMode;
        // Host hook: the state the machine starts in and returns to after a one-shot state ("Idle").
        public string defaultState = "Idle";

        public bool isInitialized
        {
            get { return state != null; }
        }

        // Host hook: a StateMachineBehaviour on a state, told of enter/update/exit (hooks live on the controller, shared by clones).
        public void AddStateBehaviour(string stateName, StateMachineBehaviour b)
        {
            if (!behaviours.ContainsKey(stateName)) behaviours[stateName] = new List<StateMachineBehaviour>();
            behaviours[stateName].Add(b);
        }

        // Host hook: an animation event, a method sent with SendMessage (with the event's argument, if any) to the object when the state starts.
        public void AddStateEvent(string stateName, string method, object argument = null)
        {
            if (!events.ContainsKey(stateName)) events[stateName] = new List<string>();
            events[stateName].Add(method);
            if (argument != null) Hooks.eventArgs[stateName + "/" + method] = argument;
        }

        // Host hook: the state's length in seconds (default 0.5); float.PositiveInfinity makes it loop.
        public void SetStateLength(string stateName, float seconds)
        {
            lengths[stateName] = seconds;
        }

        // Host hook: setting this trigger plays the state.
        public void MapTrigger(string trigger, string stateName)
        {
            triggerStates[trigger] = stateName;
        }

        // Host hook: this bool set true plays the (looping) state; set false returns to the default state.
        public void MapBool(string param, string stateName)
        {
            boolStates[param] = stateName;
        }

        // Host hook: this integer set to this value plays the state.
        public void MapInteger(string param, int value, string stateName)
        {
            Hooks.intStates[param + "=" + value] = stateName;
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                names[h] = name;
                return h;
            }
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }
        // Damped toward value over dampTime seconds.
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float cur = GetFloat(name);
            SetFloat(name, dampTime <= 0f ? value : cur + (value - cur) * Mathf.Clamp01(deltaTime / dampTime));
        }

        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public float GetFloat(int id) { return GetFloat(NameOf(id)); }
        public void SetInteger(string name, int value)
        {
            bool changed = GetInteger(name) != value;
            ints[name] = value;
            string target;
            if (changed && Hooks.intStates.TryGetValue(name + "=" + value, out target)) Enter(target);
        }
        public void SetInteger(int id, int value) { SetInteger(NameOf(id), value); }
        public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
        public int GetInteger(int id) { return GetInteger(NameOf(id)); }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
        public bool GetBool(int id) { return GetBool(NameOf(id)); }
        public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }

        public void SetBool(string name, bool value)
        {
            bool old = GetBool(name);
            bools[name] = value;
            string target;
            if (old == value || !boolStates.TryGetValue(name, out target)) return;
            if (value) Enter(target);
            else if (state == target) Enter(defaultState);
        }

        public void SetTrigger(int id) { SetTrigger(NameOf(id)); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void ResetTrigger(int id) { ResetTrigger(NameOf(id)); }

        public void SetTrigger(string name)
        {
            string target;
            if (triggerStates.TryGetValue(name, out target))
            {
                triggers.Remove(name);
                Enter(target);
            }
            else triggers.Add(name);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(stateName);
            if (normalizedTime > 0f && !float.IsInfinity(normalizedTime)) stateTime = normalizedTime * Length(stateName);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(NameOf(stateNameHash), layer, normalizedTime);
        }

        public void CrossFade(string stateName, float duration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTime);
        }

        public bool HasState(int layer, int stateId)
        {
            string n = NameOf(stateId);
            return n == defaultState || behaviours.ContainsKey(n) || lengths.ContainsKey(n) || triggerStates.ContainsValue(n) || boolStates.ContainsValue(n);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return Info(state ?? defaultState);
        }

        public void Rebind()
        {
            floats.Clear();
            ints.Clear();
            bools.Clear();
            triggers.Clear();
            state = null;
            stateTime = 0f;
        }

        // Switched off, it forgets its state and parameters and starts again from the default state when switched on.
        private void OnDisable()
        {
            if (!keepAnimatorControllerStateOnDisable) Rebind();
        }

        // Advances the state machine by deltaTime seconds.
        private void Advance(float deltaTime)
        {
            if (state == null) Enter(defaultState);
            stateTime += deltaTime * speed;
            AnimatorStateInfo info = Info(state);
            foreach (StateMachineBehaviour b in Behaviours(state)) b.OnStateUpdate(this, info, 0);
            float len = Length(state);
            if (state != defaultState && !float.IsPositiveInfinity(len) && stateTime >= len && !boolStates.ContainsValue(state))
                Enter(defaultState);
        }

        private void Update()
        {
            Advance(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        private string NameOf(int hash)
        {
            string n;
            return names.TryGetValue(hash, out n) ? n : hash.ToString();
        }

        private float Length(string stateName)
        {
            float len;
            return lengths.TryGetValue(stateName, out len) ? len : 0.5f;
        }

        private List<StateMachineBehaviour> Behaviours(string stateName)
        {
            List<StateMachineBehaviour> list;
            return behaviours.TryGetValue(stateName, out list) ? new List<StateMachineBehaviour>(list) : new List<StateMachineBehaviour>();
        }

        private AnimatorStateInfo Info(string stateName)
        {
            float len = Length(stateName);
            int h = StringToHash(stateName);
            return new AnimatorStateInfo
            {
                name = stateName, shortNameHash = h, fullPathHash = StringToHash("Base Layer." + stateName), length = float.IsInfinity(len) ? 1f : len,
                loop = float.IsInfinity(len) || stateName == defaultState, speed = speed,
                normalizedTime = stateName == state ? stateTime / (float.IsInfinity(len) || len <= 0f ? 1f : len) : 0f
            };
        }

        private void Enter(string stateName)
        {
            if (state != null)
            {
                AnimatorStateInfo old = Info(state);
                foreach (StateMachineBehaviour b in Behaviours(state)) b.OnStateExit(this, old, 0);
                if (state == null) return; // an exit that switched the object off has reset the machine
            }
            state = stateName;
            stateTime = 0f;
            AnimatorStateInfo info = Info(stateName);
            foreach (StateMachineBehaviour b in Behaviours(stateName)) b.OnStateEnter(this, info, 0);
            List<string> methods;
            if (events.TryGetValue(stateName, out methods))
                foreach (string m in methods.ToArray())
                {
                    object arg;
                    Hooks.eventArgs.TryGetValue(stateName + "/" + m, out arg);
                    gameObject.SendMessage(m, arg, SendMessageOptions.DontRequireReceiver);
                }
        }
    }
}
