using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace com.mirifen.fw.core
{
	/// <summary>
	/// Base MonoBehaviour for playing audio to the speakers.
	/// This script can be extended to contain overriden methods
	/// from the base class or attached to a game object as is.
	/// <para>
	/// The script automatically requires the developer to add the
	/// AudioSource component to the game object the script is attached
	/// to.
	///
	/// </para>
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public abstract class BaseSoundManager : MonoBehaviour
	{
		[System.Serializable]
		public class SoundClipEntry
		{
			public string SoundKey;
			public AudioClip SoundClip;
		}
			
		public SoundClipEntry[] SoundClips;		
		private Dictionary<string, SoundClipEntry> _soundClips;

		public bool IsSoundMuted = false;
		public float GeneralVolume = 1f;

		/// <summary>
		/// Initializes the sound manager.
		/// </summary>
		public virtual void InitSoundManager()
		{
			// Must run before PlaySound or PlayMusicLoop, which read _soundClips. With duplicate
			// keys the first entry wins.
			_soundClips = new Dictionary<string, SoundClipEntry>();

			if (SoundClips != null) 
			{				
				foreach (SoundClipEntry soundClip in SoundClips) 
				{
					if (! _soundClips.ContainsKey(soundClip.SoundKey))
						_soundClips.Add(soundClip.SoundKey, soundClip);
				}
			}
		}


		/// <summary>
		/// Plays the sound fx.
		/// </summary>
		/// <param name="soundKey">Sound key.</param>
		/// <param name="volume">Volume.</param>
		public void PlaySound(string soundKey, float volume = 1f)
		{
			// A muted or unknown key is dropped, not queued; unmuting later does not play it.
			if (! IsSoundMuted && _soundClips.ContainsKey(soundKey))
			{
				StartCoroutine(PlaySFX(_soundClips[soundKey].SoundClip, volume));
			}
		}
		
		
		/// <summary>
		/// Plays a Audio loop by key.
		/// </summary>
		/// <param name="soundKey">Sound key.</param>
		/// <param name="volume">Volume.</param>
		public void PlayMusicLoop(string soundKey, float volume = 1f)
		{
			if (! IsSoundMuted && _soundClips.ContainsKey(soundKey))
			{
				StartCoroutine(PlayLoop(_soundClips[soundKey].SoundClip, volume));
			}
		}


		/// <summary>
		/// Stops the music loop.
		/// </summary>
		public void StopSound()
		{
			GetComponent<AudioSource>().Stop();
		}

    	private IEnumerator PlaySFX(AudioClip sfx, float volume)
		{		
			// Playback starts one frame after the request.
			yield return null;		
			// Scaled by GeneralVolume: volume 0.5 with GeneralVolume 0.8 plays at 0.4.
			GetComponent<AudioSource>().PlayOneShot(sfx, volume * GeneralVolume);		
		}
    		
		private IEnumerator PlayLoop(AudioClip musicLoop, float volume)
		{		
			yield return null;
			GetComponent<AudioSource>().loop = true;
			GetComponent<AudioSource>().clip = musicLoop;
			// Loop volume is set directly from the argument, without GeneralVolume.
			GetComponent<AudioSource>().volume = volume;
			GetComponent<AudioSource>().Play();
		}
	}
}
