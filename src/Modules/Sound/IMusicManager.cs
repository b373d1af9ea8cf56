/*
 * Declares the music side of audio: separate fading sources for default music and ambient loops,
 * one music volume, name-based loop selection and mixer assignment.
 */
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using UnityEngine.Audio;

namespace GalsaNia.Quatatia.Modules.Sound {
    public interface IMusicManager {
        float MusicVolume { get; set; }

        void SetDefaultMusicSource(FadingAudioSource source);
        void SetAmbientSource(FadingAudioSource source);
        /// <summary>
        /// By default the loop fades at speed 0.5 and repeats; the result is a string.
        /// </summary>
        string SetSoundLoop(string name, float fadeSpeed = 0.5f, bool loop = true);
        string SetAtmoLoop(string name, float fadeSpeed = 0.5f);
        /// <summary>
        /// fadeIn picks the direction, and the fade lasts one second unless fadeSeconds says
        /// otherwise.
        /// </summary>
        void FadeVolume(bool fadeIn, float fadeSeconds = 1f);
        void SetMasterMixer(AudioMixer mixer);
        string GetCurrentSoundLoop();
    }
}
