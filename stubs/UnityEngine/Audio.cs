// Stand-in of Unity's audio (AudioSource, AudioClip, AudioMixer) for running the game's scripts outside Unity: it keeps the state and plays nothing.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        /// <summary>Seconds: samples over frequency.</summary>
        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        /// <summary>A clip of that many samples (silent here), as Unity's AudioClip.Create makes one.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        float _volume = 1f;
        bool _playing;
        float _time;
        float _lastClock;

        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float pitch = 1f;

        /// <summary>The last clip given to PlayOneShot (nothing is heard).</summary>
        public AudioClip lastOneShot { get; private set; }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        /// <summary>True from Play until the clip's length has passed (always while looping), unless stopped.</summary>
        public bool isPlaying
        {
            get { Advance(); return _playing; }
        }

        public void Play()
        {
            _playing = clip != null;
            _time = 0f;
            _lastClock = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
            _time = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            lastOneShot = clip;
        }

        void Advance()
        {
            float now = Time.unscaledTime;
            if (_playing)
            {
                _time += (now - _lastClock) * Mathf.Abs(pitch);
                if (clip == null || clip.length <= 0f)
                {
                    _playing = false;
                }
                else if (_time >= clip.length)
                {
                    if (loop)
                        _time %= clip.length;
                    else
                    {
                        _playing = false;
                        _time = 0f;
                    }
                }
            }
            _lastClock = now;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public AudioMixer()
        {
        }

        public AudioMixer(string name)
        {
            this.name = name;
        }

        /// <summary>Sets an exposed parameter (every name counts as exposed here).</summary>
        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        /// <summary>The value set for that parameter; false if none was set.</summary>
        public bool GetFloat(string name, out float value)
        {
            return _values.TryGetValue(name, out value);
        }
    }
}
