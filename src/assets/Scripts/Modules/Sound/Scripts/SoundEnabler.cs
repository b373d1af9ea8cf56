using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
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
			
		}
	}
}
