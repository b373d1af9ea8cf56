/*
 * Minimal IAudioSource that assigns a clip and loop flag and plays it immediately, with no fading.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound.Scripts
{
	[RequireComponent(typeof(AudioSource))]
	public class SimpleAudioSource : MonoBehaviour, IAudioSource
	{
		private AudioSource AudioSource;

		private void Awake()
		{
			AudioSource = GetComponent<AudioSource>();
		}

		#region IAudioSource

    public bool IsPlaying
    {
      get { return AudioSource.isPlaying; }
    }

		public string ClipName
		{
			// Throws when no clip has been assigned yet.
			get { return AudioSource.clip.name; }
		}

    public void PlaySound(AudioClip sound, bool loop)
		{
			AudioSource.clip = sound;
			AudioSource.loop = loop;
			AudioSource.Play();
		}

		public void StopSound()
		{
			AudioSource.Stop();
		}

		#endregion IAudioSource
	}
}
