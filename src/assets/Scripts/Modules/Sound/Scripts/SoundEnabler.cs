/*
 * Applies the sound and music enable toggles whenever settings change. An enabled channel gets its
 * stored volume, and a disabled one gets -80, the same floor used in MusicManager's fade formula.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound.Scripts
{
	public class SoundEnabler : MonoBehaviour
	{
		private void Awake()
		{
			IMessageBus bus = ServiceLocator.Instance.GetService<IMessageBus>();
			bus.Subscribe<SettingsChangedMessage>(OnSettingsChanged);
		}

		private void OnSettingsChanged(SettingsChangedMessage message)
		{
			// Services are fetched on every message rather than cached.
			ISettingsManager settings = ServiceLocator.Instance.GetService<ISettingsManager>();
			ServiceLocator.Instance.GetService<ISoundManager>().SFXVolume = message.Settings.SoundEnabled ? settings.SFXVolume : -80f;
			ServiceLocator.Instance.GetService<IMusicManager>().MusicVolume = message.Settings.MusicEnabled ? settings.MusicVolume : -80f;
		}
	}
}
