using UnityEngine;
namespace Assets.Quatatia.Modules.Animation
{
	/// <summary>
	/// A simple animator-script.
	/// </summary>
	public class SimpleAnimationScript : MonoBehaviour
	{
	}
}
