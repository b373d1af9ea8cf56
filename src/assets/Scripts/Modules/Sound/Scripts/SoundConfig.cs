/*
 * Scene component that wires its inspector-assigned audio sources and master mixer into the sound
 * and music managers during Awake. It then applies the saved SFX and music volumes in Start. Both
 * managers must already be registered with the service locator.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Settings;
using UnityEngine;
using UnityEngine.Audio;

namespace GalsaNia.Quatatia.Modules.Sound.Scripts
{
	public class SoundConfig : MonoBehaviour
	{
		public SimpleAudioSource[] DefaultAudioSources;
		public FadingAudioSource MusicAudioSource;
    public FadingAudioSource AmbientLoopAudioSource;
		public AudioMixer MasterMixer;

    private ISoundManager _soundManager;
    private IMusicManager _musicManager;
    private ISettingsManager _settingsManager;

    private void Awake()
		{
		  _soundManager = ServiceLocator.Instance.GetService<ISoundManager>();
      _musicManager = ServiceLocator.Instance.GetService<IMusicManager>();
      _settingsManager = ServiceLocator.Instance.GetService<ISettingsManager>();

		  foreach (IAudioSource defaultAudioSource in DefaultAudioSources)
			{
        _soundManager.RegisterDefaultAudioSource(defaultAudioSource);
			}

      _musicManager.SetDefaultMusicSource(MusicAudioSource);
      _musicManager.SetAmbientSource(AmbientLoopAudioSource);

      _soundManager.SetMasterMixer(MasterMixer);
      _musicManager.SetMasterMixer(MasterMixer);
		}

    /// <summary>
    /// Start runs after every Awake in the scene, so the mixer is already handed over before these
    /// volumes are applied.
    /// </summary>
    private void Start()
    {
      _soundManager.SFXVolume = _settingsManager.SFXVolume;
      _musicManager.MusicVolume = _settingsManager.MusicVolume;
    }
	}
}
