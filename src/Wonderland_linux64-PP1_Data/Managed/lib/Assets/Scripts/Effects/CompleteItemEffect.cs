/*
 * Spawns the pooled CompleteItemEffect prefab at the given position and plays its particle system.
 * If a ParticleSystemAutoDestroy is attached, its onDestroy is wired to OnDone so the effect
 * reports completion.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Effects;


public class CompleteItemEffect : AbstractPrefabVisualEffect {
	private Vector3 _screenPosition;
	private GameObject _particleEffect;

	public CompleteItemEffect(Vector3 screenPosition) {
		_screenPosition = screenPosition;
	}

	public override void Start() {
		_particleEffect = Instantiate("CompleteItemEffect");
		_particleEffect.transform.position = _screenPosition;

		ParticleSystem partickeSystem = _particleEffect.GetComponent<ParticleSystem>();
		partickeSystem.Play();

		ParticleSystemAutoDestroy timer = _particleEffect.GetComponent<ParticleSystemAutoDestroy>();
		// Without that component OnDone is never called.
		if (timer != null) {
			timer.onDestroy = () => OnDone();
		}
	}
}
