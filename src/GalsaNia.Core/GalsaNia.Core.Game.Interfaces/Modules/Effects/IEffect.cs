/*
 * Effects are started with Start and report completion through an OnEffectDone callback set
 * beforehand with SetOnDoneCallback. Visual effects can also be given a parent Transform and
 * report which EffectLayer they draw on.
 */
namespace GalsaNia.Quatatia.Modules.Effects.Interfaces
{
	using UnityEngine;
	
	public delegate void OnEffectDone();

	public enum EffectLayer
	{
		Ingame,
		Overlay
	}

	public interface IEffect
	{	
		void Start();
		void SetOnDoneCallback(OnEffectDone onDone);
	}

	public interface IVisualEffect : IEffect
	{	
		void SetParent(Transform parent);

		EffectLayer Layer { get; }
	}
}
