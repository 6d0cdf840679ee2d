// Stand-in for the engine's audio (engine not rebuilt): sources hold their settings and play state, nothing sounds.
// A clip that does not loop stops after its length (scaled by pitch), checked lazily against the audio clock:
// unscaled game time, stopped while AudioListener.pause is set.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip(string name, float length, int samples = 0, int channels = 1, int frequency = 44100)
        {
            this.name = name; this.length = Math.Max(length, 0f); this.samples = samples; this.channels = channels; this.frequency = frequency;
        }
        public float length { get; }
        public int samples { get; }
        public int channels { get; }
        public int frequency { get; }
    }

    public class AudioListener : Behaviour
    {
        static bool paused;
        static float pausedSince, pausedTotal;
        public static bool pause
        {
            get => paused;
            set
            {
                if (paused == value) return;
                if (value) pausedSince = Time.unscaledTime; else pausedTotal += Time.unscaledTime - pausedSince;
                paused = value;
            }
        }
        internal static float Clock => (paused ? pausedSince : Time.unscaledTime) - pausedTotal;
        /// <summary>A fresh engine (Engine.Reset) starts the audio clock again with the game clock.</summary>
        internal static void ResetClock() { paused = false; pausedSince = pausedTotal = 0f; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f;
        [SerializeField] bool m_Loop, m_PlayOnAwake = true;
        [NonSerialized] bool playing, paused, awakeDone;
        [NonSerialized] float startAt, oneShotUntil;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }

        float Speed => Math.Max(Math.Abs(m_Pitch), 1e-6f);
        float Position => (AudioListener.Clock - startAt) * Speed;

        // playOnAwake: a source with a clip that is first seen active starts playing then.
        void Settle()
        {
            if (!awakeDone && owner != null && isActiveAndEnabled)
            {
                awakeDone = true;
                if (m_PlayOnAwake && m_Clip != null) { playing = true; startAt = AudioListener.Clock; }
            }
            if (playing && (m_Clip == null || !m_Loop && Position >= m_Clip.length)) playing = false;
        }

        public bool isPlaying
        {
            get { Settle(); return isActiveAndEnabled && (playing || AudioListener.Clock < oneShotUntil); }
        }

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay)
        {
            awakeDone = true;
            if (m_Clip == null || !isActiveAndEnabled) return;
            playing = true; paused = false;
            startAt = AudioListener.Clock + Math.Max(delay, 0f);
        }
        public void Stop() { awakeDone = true; playing = paused = false; oneShotUntil = 0f; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            oneShotUntil = Math.Max(oneShotUntil, AudioListener.Clock + clip.length / Speed);
        }
    }
}
