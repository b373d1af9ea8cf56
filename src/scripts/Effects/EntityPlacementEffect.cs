/*
 * Spawns a named particle prefab slightly above a world position and sizes its emission shape and
 * particle size from the selected object's size. It connects OnDone to the prefab's auto-destroy
 * component so completion is reported when the particles finish. Remove destroys the spawned
 * object directly.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    /// <summary>
    /// Effect for selecting buildings meant for moving
    /// </summary>
    class EntityPlacementEffect : AbstractPrefabVisualEffect
    {
        private string _effectName = string.Empty;
        private float _selectedObjectSize;
        private Vector3 _screenWorldPosition;
        private GameObject _particleEffect;


        public EntityPlacementEffect(Vector3 ScreenWorldPosition, float SelecetObjectSize, string effectName)
        {
            _screenWorldPosition = ScreenWorldPosition;
            _effectName = effectName;
            _selectedObjectSize = SelecetObjectSize;
        }

        public override void Start()
        {
            // The Resources load only checks that the prefab exists; the instance itself comes
            // from the base Instantiate by name.
            GameObject effectPrefab = Resources.Load<GameObject>(string.Format("Prefabs/Effects/{0}", _effectName));

            if (effectPrefab != null)
            {
                _particleEffect = Instantiate(_effectName);

                if (_particleEffect != null)
                {
                    // Raises the effect 0.25 units on y above the given position.
                    Vector3 offset = _screenWorldPosition + new Vector3(0, 0.25f, 0f);
                    _particleEffect.transform.position = offset;

                    ParticleSystem part = _particleEffect.GetComponent<ParticleSystem>();
                    ParticleSystem.ShapeModule shape = part.shape;
                    // The radius is half the object size and the start size is capped at 4.5. For
                    // example, a size of 6 gives radius 3 and start size 4.5, while a size of 2
                    // gives radius 1 and start size 2.
                    shape.radius = _selectedObjectSize / 2;
                    part.startSize = Mathf.Min(_selectedObjectSize, 4.5f);
                }

                if (_particleEffect.GetComponent<ParticleSystem>() != null)
                {
                    _particleEffect.GetComponent<ParticleSystem>().Play();
                }

                ParticleSystemAutoDestroy particleSystemAutoDestroy = _particleEffect.GetComponent<ParticleSystemAutoDestroy>();
                if (particleSystemAutoDestroy != null)
                {
                    // OnDone runs when the auto-destroy component fires, either on its timed
                    // return to the pool or when the object is destroyed.
                    particleSystemAutoDestroy.onDestroy = OnDone;
                }
            }
        }

        public void Remove()
        {
            // If the object has a ParticleSystemAutoDestroy, destroying it here also triggers that
            // component's OnDestroy and therefore OnDone.
            GameObject.Destroy(_particleEffect);
        }


    }
}
