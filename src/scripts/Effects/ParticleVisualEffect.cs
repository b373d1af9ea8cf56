/*
 * Spawns a named particle prefab at a position raised by the selected object's height, optionally
 * parented to a transform. It plays the first particle system found and wires OnDone to an
 * auto-destroy component if the prefab has one. Because EffectManager starts effects one frame
 * after they are published, calling Remove before Start makes Start do nothing.
 */
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Resource;
using System.Linq.Expressions;

namespace GalsaNia.Quatatia.Modules.Effects
{
    /// <summary>
    /// The particle visual effect.
    /// </summary>
    class ParticleVisualEffect : AbstractPrefabVisualEffect
    {
        private string _effectName;
        private Vector3 _SelectedObjectSize;
        private Vector3 _ScreenWorldPosition;
        private GameObject _particleEffect;
        private Transform _parent;
        /// <summary>
        /// Set by Remove and never reset, so Start on a removed effect spawns nothing.
        /// </summary>
        private bool _removed;


        public ParticleVisualEffect(Vector3 ScreenWorldPosition, Vector3 SelecetObjectSize, string effectName, Transform parent = null)
        {
            _SelectedObjectSize = SelecetObjectSize;
            _ScreenWorldPosition = ScreenWorldPosition;
            _effectName = effectName;
            _parent = parent;
        }

        public override void Start()
        {
            if (!_removed)
            {
                GameObject effectPrefab = Resources.Load<GameObject>(string.Format("Prefabs/Effects/{0}", _effectName));

                if (effectPrefab != null)
                {
                    _particleEffect = Instantiate(_effectName);

                    // add offset
                    Vector3 offset = new Vector3(0, _SelectedObjectSize.y, 0f);

                    Vector3 pos = _ScreenWorldPosition + offset;

                    if (_particleEffect != null)
                    {
                        // config prefab
                        _particleEffect.transform.localPosition = (pos);
                    }

                    if (_particleEffect != null)
                    {
                        if (_parent != null)
                            _particleEffect.transform.SetParent(_parent, false);
                        else
                            _particleEffect.transform.SetParent(null, false);
                    }

                    // Both the particle system and the auto-destroy component are searched on the
                    // root first and then among its children.
                    ParticleSystem ps = _particleEffect.GetComponent<ParticleSystem>();
                    if (ps == null)
                        ps = _particleEffect.GetComponentInChildren<ParticleSystem>();

                    if (ps != null)
                        ps.Play(true);

                    ParticleSystemAutoDestroy psad = _particleEffect.GetComponent<ParticleSystemAutoDestroy>();
                    if (psad == null)
                        psad = _particleEffect.GetComponentInChildren<ParticleSystemAutoDestroy>();
                    if (psad != null)
                        psad.onDestroy = OnDone;
                }
            }
        }

        public void UpdatePosition(Vector3 newPos)
        {
            // Sets the world position regardless of parent and does nothing before Start has
            // spawned the object.
            if (_particleEffect != null)
                _particleEffect.transform.position = newPos;
        }

        public void Remove()
        {
            // If the object has an auto-destroy component, destroying it also triggers OnDone
            // through that component's OnDestroy.
            _removed = true;
            GameObject.Destroy(_particleEffect);
        }
    }
}
