/*
 * Abstracts a sound source that plays an AudioClip, stops it, and reports its state and clip name.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound.Scripts {
	public interface IAudioSource {

        bool IsPlaying { get; }
		void PlaySound(AudioClip sound, bool loop);
		void StopSound();
		string ClipName { get; }
	}

}
