// Stand-in for the UnityEngine engine: audio sources, clips and the mixer. No sound is played;
// a source keeps its settings and its play position follows the game clock.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioSourceCurveType { CustomRolloff, SpatialBlend, ReverbZoneMix, Spread }

    public class AudioClip : Object
    {
        public int samples, frequency = 44100, channels = 2;
        public float length => frequency == 0 ? 0 : (float)samples / frequency;
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f, spread, panStereo, reverbZoneMix = 1f;
        public bool loop, playOnAwake = true, bypassEffects;
        public AudioRolloffMode rolloffMode;
        Dictionary<AudioSourceCurveType, AnimationCurve> curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
        bool playing;
        float startedAt, offset;

        float Elapsed => Mathf.Max(0f, Time.unscaledTime - startedAt) * Mathf.Abs(pitch) + offset;
        float Length => clip != null ? clip.length : 0f;

        public bool isPlaying => playing && clip != null && (loop || Elapsed < Length);
        public float time
        {
            get => !playing ? offset : loop && Length > 0 ? Elapsed % Length : Mathf.Min(Elapsed, Length);
            set { offset = value; startedAt = Time.unscaledTime; }
        }
        public int timeSamples => clip == null ? 0 : (int)(time * clip.frequency);

        public void Play() => PlayDelayed(0f);
        public void Play(ulong delaySamples) => PlayDelayed(delaySamples / 44100f);
        public void PlayDelayed(float delay) { playing = true; startedAt = Time.unscaledTime + delay; }
        public void Stop() { playing = false; offset = 0f; }
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => curves[type] = curve;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Takes any name and returns true; Unity returns false for a parameter the mixer does not
        /// expose.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        /// <summary>
        /// Every group gets its own mixer, where in Unity the groups of one mixer share it.
        /// </summary>
        public AudioMixer audioMixer = new AudioMixer();
    }
}
