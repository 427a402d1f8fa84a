// Plain stand-in for the Unity engine API: audio sources and clips, which keep the values set on them and play nothing.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private bool mPlaying;

        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }

        public bool isPlaying { get { return mPlaying; } }

        public void Play()
        {
            mPlaying = true;
            time = 0f;
        }

        public void Stop()
        {
            mPlaying = false;
        }
    }
}
