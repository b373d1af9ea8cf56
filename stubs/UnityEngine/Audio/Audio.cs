// Part of the Unity engine stand-in: audio: clips, sources and mixers keep their settings and play
// state (a clip "plays" for its length in game time), but no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public int samples { get; private set; }

        public int channels { get; private set; } = 1;

        public int frequency { get; private set; } = 44100;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f
            };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private float _startedAt = -1f;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        /// <summary>Playing from Play until Stop, or until the clip's length has passed when not looping.</summary>
        public bool isPlaying
        {
            get
            {
                if (_startedAt < 0f || clip == null)
                {
                    return false;
                }
                return loop || Time.time - _startedAt < clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
            }
        }

        public float time
        {
            get { return isPlaying ? Time.time - _startedAt : 0f; }
        }

        public void Play()
        {
            _startedAt = Time.time;
        }

        public void Stop()
        {
            _startedAt = -1f;
        }

        public void Pause()
        {
            _startedAt = -1f;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _parameters.TryGetValue(name, out value);
        }
    }
}
