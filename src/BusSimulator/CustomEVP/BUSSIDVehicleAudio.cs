using System.Collections;
using UnityEngine;

namespace BusSimulator.CustomEVP
{
    /// <summary>
    /// The stock bus's sounds: the engine starting, running (its pitch rising with the speed) and
    /// stopping, the one-shot sounds of the controls (dimmer, gear change, air brake release,
    /// handbrake) and the ticking of the signals.
    /// </summary>
    public class BUSSIDVehicleAudio : MonoBehaviour
    {
        [Header("Engine")]
        public AudioSource engineAudio;
        public AudioClip engineStartClip;
        public AudioClip engineStopClip;
        public float engineIdlePitch = 0.6f;
        public float engineMaxPitch = 1.5f;

        [Header("Controls")]
        public AudioSource effectsAudio;
        public AudioClip dimmerClip;
        public AudioClip gearChangeClip;
        public AudioClip airBrakeClip;
        public AudioClip handbrakeClip;

        [Header("Signals")]
        public AudioSource signalAudio;

        private EVP.VehicleController m_vehicle;
        private bool m_engineSoundOn;
        private float m_engineVolume = 1f;
        private Coroutine m_engineFade;

        private void Awake()
        {
            m_vehicle = GetComponent<EVP.VehicleController>();
            if (engineAudio != null)
            {
                m_engineVolume = engineAudio.volume;
            }
        }

        private void Update()
        {
            if (m_engineSoundOn && engineAudio != null && m_vehicle != null)
            {
                float load = m_vehicle.maxSpeedForward > 0f ? Mathf.Abs(m_vehicle.speed) / m_vehicle.maxSpeedForward : 0f;
                engineAudio.pitch = Mathf.Lerp(engineIdlePitch, engineMaxPitch, load);
            }
        }

        /// <summary>
        /// The starter sound; the running sound follows with TurnEngineSound(true).
        /// </summary>
        public void DoEngineStartAudio()
        {
            PlayEffect(engineStartClip);
        }

        /// <summary>
        /// Plays the engine stopping and fades the running sound out over fadeTime seconds. Nothing
        /// plays when the engine was not running.
        /// </summary>
        public void DoEngineStopAudio(float fadeTime)
        {
            if (!m_engineSoundOn)
            {
                return;
            }

            m_engineSoundOn = false;
            PlayEffect(engineStopClip);
            if (engineAudio != null && gameObject.activeInHierarchy)
            {
                StopEngineFade();
                m_engineFade = StartCoroutine(FadeOutEngine(fadeTime));
            }
            else if (engineAudio != null)
            {
                engineAudio.Stop();
            }
        }

        /// <summary>
        /// Starts or stops the engine's running sound.
        /// </summary>
        public void TurnEngineSound(bool on)
        {
            m_engineSoundOn = on;
            if (engineAudio == null)
            {
                return;
            }

            StopEngineFade();
            if (on)
            {
                engineAudio.volume = m_engineVolume;
                engineAudio.pitch = engineIdlePitch;
                if (!engineAudio.isPlaying)
                {
                    engineAudio.Play();
                }
            }
            else
            {
                engineAudio.Stop();
            }
        }

        public void DoDimmerAudio()
        {
            PlayEffect(dimmerClip);
        }

        public void DoGearChangeAudio()
        {
            PlayEffect(gearChangeClip);
        }

        public void DoAirBrakeAudio()
        {
            PlayEffect(airBrakeClip);
        }

        public void DoHandbrakeAudio()
        {
            PlayEffect(handbrakeClip);
        }

        /// <summary>
        /// The signal tick loops while on is true and stops when it is false.
        /// </summary>
        public void DoSignalsAudio(bool on)
        {
            if (signalAudio == null)
            {
                return;
            }

            if (on)
            {
                if (!signalAudio.isPlaying)
                {
                    signalAudio.Play();
                }
            }
            else
            {
                signalAudio.Stop();
            }
        }

        private void PlayEffect(AudioClip clip)
        {
            if (effectsAudio != null && clip != null)
            {
                effectsAudio.PlayOneShot(clip);
            }
        }

        private void StopEngineFade()
        {
            if (m_engineFade != null)
            {
                StopCoroutine(m_engineFade);
                m_engineFade = null;
            }
        }

        private IEnumerator FadeOutEngine(float fadeTime)
        {
            float start = engineAudio.volume;
            for (float t = 0f; t < fadeTime; t += Time.deltaTime)
            {
                engineAudio.volume = Mathf.Lerp(start, 0f, t / fadeTime);
                yield return null;
            }

            engineAudio.Stop();
            engineAudio.volume = m_engineVolume;
            m_engineFade = null;
        }
    }
}
