using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace com.mirifen.fw.core {

    /// <summary>
    /// The SoundClipEntry struct associates an AudioClip with a string key.
    /// This allows you to play a sound without having to ever drag the AudioClip in place in the editor,
    /// resulting in a decoupling between the SoundClip and the class instance the sound is to be played from
    /// </summary>
    [Serializable]
    public class SoundClipEntry {
        public string SoundKey;
        public AudioClip SoundClip;
    }

    /// <summary>
    /// All playback goes through this one AudioSource, so each call overwrites its clip, loop flag
    /// and volume.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class SoundClipLibrary : MonoBehaviour {

        public SoundClipEntry[] SoundClips;

        /// <summary>
        /// By default this simple boolean outright prevents playback.
        /// This is very useful for muting all sounds or anything related to a specific group of sounds for testing purposes.
        /// This has to be set via code.
        /// </summary>
        public bool IsSoundMuted = false;

        /// <summary>
        /// Key lookup built from SoundClips. When keys repeat, the first entry wins.
        /// </summary>
        private Dictionary<string, SoundClipEntry> _soundClips = new Dictionary<string, SoundClipEntry>();
        private AudioSource _audioSource;

        // Fields related to delayed play
        private AudioClip _soundClip;
        private float _sourceVolume;
        private float _volume;
        private float _startDelay;
        private bool _loopSound;

        /// <summary>
        /// LoadSoundClips runs from both Awake and OnEnable. It rebuilds only when the entry count
        /// differs from the array length, so the second call on first activation does nothing.
        /// Arrays with repeated keys never match in count and are rebuilt on every enable. A null
        /// SoundKey throws in the dictionary.
        /// </summary>
        private void OnEnable() {
            LoadSoundClips();
        }

        private void Awake() {
            LoadSoundClips();
        }

        private void LoadSoundClips() {
            if (SoundClips != null) {
                if (_soundClips.Count != SoundClips.Length) {
                    if (_soundClips.Count != SoundClips.Length) {
                        _soundClips = new Dictionary<string, SoundClipEntry>();
                    }

                    foreach (SoundClipEntry entry in SoundClips) {
                        if (!_soundClips.ContainsKey(entry.SoundKey)) {
                            _soundClips.Add(entry.SoundKey, entry);
                        }
                    }

                    _audioSource = GetComponent<AudioSource>();

                    if (_audioSource == null) {
                        AppDebug.LogError("There is no AudioSource component attached to " + transform.name);
                    } else {
                        // The inspector volume is captured here and used as the base for
                        // one-shots. With a volume of 0.8 and PlaySound(key, 0.5f), the clip plays
                        // at 0.4.
                        _sourceVolume = _audioSource.volume;
                    }
                }
            }
        }

        public void PlaySound(string soundKey, float volume = 1f, float startDelay = 0f, bool loopSound = false) {
            // Conditions that would prevent your sound from playing
            if (IsSoundMuted || !_soundClips.ContainsKey(soundKey)) {
                // A muted library or an unknown key returns silently.
                return;
            }

            // Delay the start of the sound if specified
            if (startDelay > 0) {
                _loopSound = loopSound;
                _volume = volume;
                _soundClip = _soundClips[soundKey].SoundClip;
                _startDelay = startDelay;
                this.StartCoroutine("DelayedPlay");
            } else {
                AudioClip playClip = _soundClips[soundKey].SoundClip;
                _audioSource.loop = loopSound;
                _audioSource.clip = playClip;
                // A one-shot restores the base volume and scales the clip by it. A looping clip
                // sets the source volume to the raw volume without that scaling.
                if (!loopSound) {
                    _audioSource.volume = _sourceVolume;
                    _audioSource.PlayOneShot(playClip, volume * _sourceVolume);
                } else {
                    _audioSource.volume = volume;
                    _audioSource.Play();
                }
            }
        }

        public void StopSound() {
            // Stopping by name cancels every pending delayed play on this component.
            this.StopCoroutine("DelayedPlay");
            _audioSource.Stop();
        }

        private IEnumerator DelayedPlay() {
            AudioClip soundClip = _soundClip;
            float volume = _volume;
            bool loopSound = _loopSound;
            yield return new WaitForSeconds(_startDelay);

            _audioSource.loop = loopSound;
            _audioSource.clip = soundClip;
            if (!loopSound) {
                _audioSource.volume = _sourceVolume;
                _audioSource.PlayOneShot(soundClip, volume * _sourceVolume);
            } else {
                _audioSource.volume = volume;
                _audioSource.Play();
            }
        }
    }
}
