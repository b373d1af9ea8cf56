/*
 * Casts loaded resource data to an AudioClip and stores it in the sound repository under the
 * definition's name, after which queued requests for it can play.
 */
using System.Collections;
using GalsaNia.Core.Resources;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound
{
	public class SoundResourceTypeHandler : IResourceTypeHandler
	{
		private SoundRepository _soundRepository;

		public SoundResourceTypeHandler(SoundRepository soundRepository)
		{
			_soundRepository = soundRepository;
		}

		public IEnumerator Handle(ResourceDefinition def, object data)
		{
			var sound = (AudioClip)data;
			_soundRepository.Add(def.name, sound);

			yield return null;
		}
	}
}
