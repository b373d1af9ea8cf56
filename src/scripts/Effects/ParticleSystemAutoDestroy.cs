/*
 * Plays the particle system on this object, or on its first child that has one, each time the
 * object is enabled. It then schedules ReturnToPool for after the system's duration plus its
 * start-delay multiplier plus an extra delay. ReturnToPool calls onDestroy, stops and clears the
 * particles and hands the object back to the pool. Destroying the object also calls onDestroy.
 */
using System;
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Resource;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public class ParticleSystemAutoDestroy : MonoBehaviour
    {

        public Action onDestroy;
        /// <summary>
        /// Extra seconds added to the scheduled return time.
        /// </summary>
        public float delay=0f;

        private void OnEnable()
        {
            ParticleSystem ps = GetComponent<ParticleSystem>();
            if (ps == null)
                ps = GetComponentInChildren<ParticleSystem>();
            ps.Play(true);
            // Cancelling first makes a re-enabled pooled object restart its timer instead of
            // stacking calls. For example, a duration of 2, a start-delay multiplier of 0.5 and a
            // delay of 1 schedule the return at 3.5 seconds.
            CancelInvoke("ReturnToPool");
            Invoke("ReturnToPool", ps.main.duration + ps.main.startDelayMultiplier + delay);
        }

        private void ReturnToPool()
        {
            if (onDestroy != null)
            {
                onDestroy();
            }

            ParticleSystem ps = GetComponent<ParticleSystem>();
            if (ps == null)
                ps = GetComponentInChildren<ParticleSystem>();
            // StopEmittingAndClear removes any live particles, so a reused instance starts empty.
            ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            ServiceLocator.Instance.GetService<IGameObjectPool>().ReturnPrefabInstanceToPool(gameObject);
        }

        private void OnDestroy()
        {
            if (onDestroy != null)
            {
                onDestroy();
            }
        }
    }
}
