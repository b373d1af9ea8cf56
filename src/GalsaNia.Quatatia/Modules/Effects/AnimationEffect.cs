/*
 * Spawns a named effect prefab from the pool at a world position. It then starts the prefab's
 * AnimationEffectAutoDestroy, which plays the animation and removes the object when the clip ends.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Helper;

	internal class AnimatedEffect : AbstractPrefabVisualEffect
	{
		private Vector3 _from;
		private string _effectPrefab;
		private GameObject _go;
		
		public AnimatedEffect(Vector3 from, string effectPrefab)
		{
			_from = from;
			_effectPrefab = effectPrefab;
		}

		public override void Start()
		{
			var timer = Instantiate();
			timer.Start();
		}

		protected AnimationEffectAutoDestroy Instantiate()
		{
            // The string argument selects the pooled base Instantiate rather than this overload.
            _go = Instantiate(_effectPrefab);
            _go.transform.position = _from;
			return _go.GetComponent<AnimationEffectAutoDestroy>();
		}
	}
}
