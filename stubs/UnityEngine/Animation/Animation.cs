// Stand-in for the legacy UnityEngine.Animation component and AnimationClip (Unity engine): clips by name, play time kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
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
            return true;
        }

        public bool Play(string name)
        {
            AnimationClip c = GetClip(name);
            if (c == null) return false;
            playing = c;
            time = 0f;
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
            WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : playing.wrapMode;
            if (mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever && time >= playing.length) playing = null;
        }
    }
}
