/*
 * Base for visual effects. Subclasses implement Start and may override Layer, which defaults to
 * Ingame. They call OnDone when finished, which runs the callback from SetOnDoneCallback.
 * SetParent sets the Transform that prefab effects attach to.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;
	using GalsaNia.Quatatia.Modules.Effects.Interfaces;
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Resource;

	public abstract class AbstractVisualEffect : IVisualEffect
	{
		private OnEffectDone _onDone;

		protected AbstractVisualEffect() { }

		public abstract void Start();

		public virtual EffectLayer Layer
		{
			get
			{
				return EffectLayer.Ingame;
			}
		}

		public void SetOnDoneCallback(OnEffectDone onDone)
		{
			_onDone = onDone;
		}

		protected void OnDone()
		{
			if (_onDone != null)
			{
				_onDone();
			}

			// Cleared after running, so a second OnDone does nothing.
			_onDone = null;
		}

		public Transform Parent { get; private set; }

		public void SetParent(Transform parent)
		{
			Parent = parent;
		}
	}
}
