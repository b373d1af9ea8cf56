/*
 * Lets a caller destroy this component's game object through NGUITools.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	public class DestroyGameObject : UnityEngine.MonoBehaviour 
	{
		public DestroyGameObject (){}

		public void DestroyObject()
		{
			NGUITools.Destroy(this.gameObject);
		}

	}
}
