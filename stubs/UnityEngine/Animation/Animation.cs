// Stand-in for the legacy UnityEngine.Animation component, AnimationClip and AnimationCurve (Unity engine): clips by name, play time kept, a clip's Is Active curves applied as it plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    // Evaluated as steps: the value of the last key at or before the time (the constant curves of on/off properties).
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public float Evaluate(float time)
        {
            float v = keys.Length > 0 ? keys[0].value : 0f;
            foreach (Keyframe k in keys) if (k.time <= time) v = k.value;
            return v;
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
        internal readonly Dictionary<string, AnimationCurve> isActive = new Dictionary<string, AnimationCurve>();

        // Only a GameObject's "m_IsActive" curve is kept: the clip switches the object at that path (under the animated one) on and off.
        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
        {
            if (type == typeof(GameObject) && propertyName == "m_IsActive") isActive[relativePath] = curve;
        }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        public bool playAutomatically = true;
        public List<AnimationClip> clips = new List<AnimationClip>();
        private AnimationClip playing;
        private float time;

        public bool isPlaying
        {
            get { return playing != null; }
        }

        public bool IsPlaying(string name)
        {
            return playing != null && playing.name == name;
        }

        public void AddClip(AnimationClip c, string newName)
        {
            c.name = newName;
            clips.Add(c);
        }

        public AnimationClip GetClip(string name)
        {
            foreach (AnimationClip c in clips) if (c != null && c.name == name) return c;
            return clip != null && clip.name == name ? clip : null;
        }

        public bool Play()
        {
            if (clip == null) return false;
            playing = clip;
            time = 0f;
            Sample();
            return true;
        }

        public bool Play(string name)
        {
            AnimationClip c = GetClip(name);
            if (c == null) return false;
            playing = c;
            time = 0f;
            Sample();
            return true;
        }

        public void Stop()
        {
            playing = null;
        }

        private void Update()
        {
            if (playing == null) return;
            time += Time.deltaTime;
            Sample();
            WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : playing.wrapMode;
            if (mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever && time >= playing.length) playing = null;
        }

        private void Sample()
        {
            foreach (KeyValuePair<string, AnimationCurve> curve in playing.isActive)
                (curve.Key == "" ? transform : transform.Find(curve.Key)).gameObject.SetActive(curve.Value.Evaluate(time) != 0f);
        }
    }
}
