/*
 * Implements IAgentController for villager NPCs by forwarding animation and visual-state calls to
 * the AutoAnimationController on the same GameObject, and by turning the transform toward points.
 * The controller reference is fetched in Unity's Start, so animation calls must wait until
 * Initialized is true.
 */
using System;
using System.Collections;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Unity.AnimationSystem;
using GalsaNia.Quatatia.Modules.Agents;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Villagers.Scripts {
	public class NPCController : MonoBehaviour, IAgentController
	{
		private AutoAnimationController _aac;
		private GameEntity _entity;
        public NPCController(){}
        public AutoAnimationController AAC{ get { return _aac;} }

		public GameEntity Entity
		{
			get { return _entity; }
			set { _entity = value; }
		}

        public bool Initialized { get; private set; }

        void Start () {
			_aac = gameObject.GetComponent<AutoAnimationController>();
            Initialized = true;
        }

		public void PlaySpecialAnimation(string animationName, AnimationCompleteCallback callback = null, bool immediately = false, bool crossFade = false) {
			_aac.PlayAnimation(animationName, callback, immediately, crossFade);
		}

		public void SetVisualState(string visualState, AnimationCompleteCallback callback = null)
		{
			_aac.SetVisualState(visualState, callback);
		}

        public void AbortCurrentAnimation(float fadeTime = 0) {
        }

		/// <summary>
		/// This turn is instant; the overload that takes a callback turns gradually over several
		/// frames.
		/// </summary>
		public void LookAt(Vector3 target)
		{
			transform.LookAt(target);
		}

		public void LookAt(Vector3 target, Action callback)
		{
			 StartCoroutine(LookAtLerp(target, callback));
		}

		IEnumerator LookAtLerp(Vector3 target, Action callback) {
			var direction = target - transform.position;
			// The direction includes height, so a target above or below the agent tilts it as well
			// as turning it.
			var toRotation = Quaternion.LookRotation(direction, Vector3.up);
			// Each frame slerps a fraction of deltaTime × 4.2 of the remaining rotation, about
			// 0.07 at 60 fps, until the agent is within 1 degree of the target.
			while (Quaternion.Angle(transform.rotation, toRotation) > 1) {
				transform.rotation = Quaternion.Slerp(transform.rotation, toRotation, Time.deltaTime * 4.2f);
				yield return null;
			}
			transform.rotation = toRotation;
			// The rotation snaps exactly to the target before the callback runs, and the callback
			// runs once.
			callback();
		}
    }
}
