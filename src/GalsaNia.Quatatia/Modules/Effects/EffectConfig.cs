/*
 * Holds an optional color and an optional 2D position for an effect; null means not set.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;
	
	using GalsaNia.Core.Service;

	public class EffectConfig 
	{
		

		public EffectConfig ()
		{

		}
		
		public Color? EffectColor{ get ; set; }
		
		public Vector2? Position { get; set;}


	}
}
