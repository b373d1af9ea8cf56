/*
 * Plays the attached animation. After the clip's length has passed, it destroys the pool
 * registered under this object's name and then the object itself.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Resource;

	public class AnimationEffectAutoDestroy : MonoBehaviour
	{
		public Animation Animation;

		public void Start()
		{
			Animation.Play();
			Invoke("OnAnimationDone", Animation.clip.length);
		}

		private void OnAnimationDone()
		{
			ServiceLocator.Instance.GetService<IGameObjectPool>().DestroyPrefabPool(this.gameObject.name);
			Destroy(this.gameObject);
		}
	}
}
