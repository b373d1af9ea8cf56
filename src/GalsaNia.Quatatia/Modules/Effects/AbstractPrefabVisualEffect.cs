/*
 * Base for effects built from pooled prefabs. Instantiate takes an instance by name from the game
 * object pool, parents it under Parent while keeping its local values, and resets its scale to
 * one. It returns null when the pool gives nothing.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Resource;

	public abstract class AbstractPrefabVisualEffect : AbstractVisualEffect
	{
		protected AbstractPrefabVisualEffect() { }

		protected GameObject Instantiate(string name)
		{
			var prefabPool = ServiceLocator.Instance.GetService<IGameObjectPool>();
			var go = prefabPool.GetPrefabInstance(name);

			if (go != null)
			{
				go.transform.SetParent(Parent, false);
				go.transform.localScale = Vector3.one;
				return go;
			}

			return null;
		}
	}
}
