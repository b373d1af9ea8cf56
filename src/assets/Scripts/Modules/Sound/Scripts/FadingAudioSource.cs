/*
 * AudioSource wrapper that changes clips by crossing through silence. A new clip is queued, and if
 * one is playing, Update lowers the volume by FadeSpeed per second down to FadeOutThreshold. Only
 * then is the clip swapped, and it ramps up to the requested volume capped by MaxVolume. Volume
 * starts at 0 in Awake, so every clip fades in. Enabling and disabling the component start and
 * stop playback.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound.Scripts
{
	[RequireComponent(typeof(AudioSource))]
	public class FadingAudioSource : MonoBehaviour, IAudioSource
	{
		public enum FadeState
		{
			None,
			FadingOut,
			FadingIn
		};

		public float FadeOutThreshold = 0.05f;
		public float FadeSpeed = 0.05f;
		/// <summary>
		/// Upper bound for fade-in, applied even when a caller asks for more.
		/// </summary>
		public float MaxVolume = 1f;

		private AudioSource audioSource;
		private FadeState fadeState;

		private AudioClip nextClip;
		private bool nextClipLoop;
		private float nextClipVolume;

		public AudioClip Clip
		{
			get { return audioSource.clip; }
		}
		public string ClipName
		{
			get { return Clip.name;}
		}

	  public bool IsPlaying
	  {
	    get { return audioSource.isPlaying; }
	  }

		public bool Loop
		{
			get { return audioSource.loop; }
		}

		public float Volume
		{
			get { return audioSource.volume; }
		}

		public void PlaySound(AudioClip clip, bool loop)
		{
			Fade(clip, 1f, loop);
		}

		public void Fade(AudioClip clip, float volume, bool loop)
		{
			// Null clips are ignored. The clip already assigned is ignored too, unless it is
			// fading out, in which case it is queued again and fades back in.
			if (clip == null || clip == audioSource.clip && fadeState != FadeState.FadingOut)
			{
				return;
			}

			nextClip = clip;
			nextClipVolume = volume;
			nextClipLoop = loop;

			// With nothing playing, or the source disabled, the swap happens at once with no
			// fade-out.
			if (audioSource.enabled)
			{
				if (IsPlaying)
				{
					fadeState = FadeState.FadingOut;
				}
				else
				{
					FadeToNextClip();
				}
			}
			else
			{
				FadeToNextClip();
			}
		}

		public void StopSound()
		{
			audioSource.Stop();
		}

		private void Awake()
		{
			audioSource = GetComponent<AudioSource>();
			audioSource.volume = 0f;
		}

		public void Play()
		{
			fadeState = FadeState.FadingIn;
			audioSource.Play();
		}

		public void Stop()
		{
			audioSource.Stop();
			fadeState = FadeState.None;
		}

		private void FadeToNextClip()
		{
			// Only this method applies the queued clip, so clip, loop and fade-in always change
			// together.
			audioSource.clip = nextClip;
			audioSource.loop = nextClipLoop;
			fadeState = FadeState.FadingIn;

			if (audioSource.enabled)
			{
				audioSource.Play();
			}
		}

		private void OnDisable()
		{
			audioSource.enabled = false;
			Stop();
		}

		private void OnEnable()
		{
			audioSource.enabled = true;
			Play();
		}

		private void Update()
		{
			if (!audioSource.enabled)
			{
				return;
			}

			if (fadeState == FadeState.FadingOut)
			{
				// Example: FadeSpeed 0.5 takes about 1.9 seconds to go from volume 1 to 0.05.
				// Volume is not reset to zero before the swap, so the next clip starts near the
				// threshold.
				if (audioSource.volume > FadeOutThreshold)
				{
					audioSource.volume -= FadeSpeed * Time.deltaTime;
				}
				else
				{
					FadeToNextClip();
				}
			}
			else if (fadeState == FadeState.FadingIn)
			{
				// The last step can overshoot the target slightly before the state returns to
				// None. Before any Fade call the target volume is 0, so fade-in ends at once.
				if (audioSource.volume < nextClipVolume && audioSource.volume < MaxVolume)
				{
					audioSource.volume += FadeSpeed * Time.deltaTime;
				}
				else
				{
					fadeState = FadeState.None;
				}
			}
		}
	}
}
