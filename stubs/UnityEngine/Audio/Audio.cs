// Stand-in for UnityEngine audio (Unity engine): AudioClip, AudioSource and AudioType; values kept, nothing played.
namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second unless set, while Unity's length is read-only and comes from
        /// the audio data.
        /// </summary>
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float time;
        // Host hook: the clips played by PlayOneShot, in order.
        public System.Collections.Generic.List<AudioClip> oneShots = new System.Collections.Generic.List<AudioClip>();
        private bool playing;
        private bool paused;

        public bool isPlaying
        {
            get { return playing && !paused; }
        }

        private void Awake()
        {
            if (playOnAwake && clip != null) Play();
        }

        public void Play()
        {
            playing = clip != null;
            paused = false;
            time = 0f;
        }

        /// <summary>
        /// volumeScale is ignored and nothing sounds; the clip is only recorded in oneShots.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale = 1f)
        {
            if (c != null) oneShots.Add(c);
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            time = 0f;
        }

        public void Pause()
        {
            paused = true;
        }

        public void UnPause()
        {
            paused = false;
        }

        private void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime * Mathf.Abs(pitch);
            if (time >= clip.length)
            {
                if (loop) time = 0f;
                else Stop();
            }
        }
    }
}
