/*
 * Declares the effects side of audio: named sounds are played or stopped on an IAudioSource, a
 * default source is registered separately, and effects and master volume are set here.
 */
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using UnityEngine.Audio;

namespace GalsaNia.Quatatia.Modules.Sound {
    public interface ISoundManager {
        float SFXVolume { get; set; }
        float MasterVolume { get; set; }

        void RegisterDefaultAudioSource(IAudioSource source);
        void PlaySound(string name, IAudioSource source = null, bool ignoreAlreadyPlaying = false, bool loop = false);
        /// <summary>
        /// This overload adds maxDelay and makes source and ignoreAlreadyPlaying mandatory; only
        /// loop keeps its default.
        /// </summary>
        void PlaySound(string name, float maxDelay, IAudioSource source, bool ignoreAlreadyPlaying, bool loop = false);
        void StopSound(string name, IAudioSource source = null);
        void SetMasterMixer(AudioMixer mixer);
    }
}
