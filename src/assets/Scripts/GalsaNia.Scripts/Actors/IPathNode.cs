namespace GalsaNia.Assets.Scripts.Actors
{
	using UnityEngine;
	
	public interface IPathNode
	{
		/// <summary>
		/// The target is settable; Distance measures from a given position to this node.
		/// </summary>
		Vector3 TargetPosition { get; set; }

		/// <summary>
		/// Distance the specified pos from the node..
		/// </summary>
		/// <param name="pos">Position.</param>
		float Distance(Vector3 pos);
	}
}
