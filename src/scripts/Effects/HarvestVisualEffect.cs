/*
 * Spawns a harvest particle prefab loaded by name from Resources and places it according to the
 * effect name. It can parent the effect to a given transform, turning that transform toward the
 * harvested spot for names other than grass and water. It starts the particles and wires OnDone to
 * the auto-destroy component. EffectName and EffectBonePosition can be changed before Start to
 * alter what is spawned and where.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    /// <summary>
    /// Effect for harvesting an employee cell
    /// </summary>
    class HarvestVisualEffect : AbstractPrefabVisualEffect
    {
        private string _effectName = string.Empty;
        public bool IsUsedByTool = false;
        public string ToolName;
        private Vector3 _effectBonePosition;
        private GameObject _particleEffect;
        private Transform _parent;
        private Vector3 _screenWorldPosition;

        /// <summary>
        /// Changing the name before Start changes both the prefab loaded and the placement rule
        /// chosen in the switch.
        /// </summary>
        public string EffectName
        {
            set { _effectName = value; }
            get { return _effectName; }
        }

        /// <summary>
        /// Write-only; it replaces the bone position set by the constructor.
        /// </summary>
        public Vector3 EffectBonePosition
        {
            set { _effectBonePosition = value; }
        }


        public HarvestVisualEffect(Vector3 screenWorldPosition, Vector3 EffectBonePosition, string effectName, string toolName = "", Transform parent = null, bool isUsedByTool = false)
        {
            _effectBonePosition = EffectBonePosition;
            _effectName = effectName;
            _parent = parent;
            IsUsedByTool = isUsedByTool;
            ToolName = toolName;
            _screenWorldPosition = screenWorldPosition;
        }

        public override void Start()
        {
            GameObject effectPrefab = Resources.Load<GameObject>(string.Format("Prefabs/Effects/{0}", _effectName));

            if(effectPrefab != null)
            {
                // Unlike the other particle effects, this one instantiates the loaded prefab
                // directly instead of going through the base Instantiate by name.
                _particleEffect = GameObject.Instantiate(effectPrefab);

                switch (_effectName)
                {
                    case "HarvestEffect_grass":
                        // The grass effect sits at the world position shifted by +0.5 on x and
                        // -0.5 on z, so (2, 0, 3) becomes (2.5, 0, 2.5).
                        _particleEffect.transform.position = _screenWorldPosition + new Vector3(0.5f,0.0f, -0.5f);
                        break;
                    case "HarvestEffect_water":
                        _particleEffect.transform.position = _effectBonePosition;
                        break;
                    default:
                        // Any other name uses the bone position and, when a parent is given,
                        // rotates that parent to face the harvested position.
                        _particleEffect.transform.position = _effectBonePosition;
                        if (_parent != null)
                            _parent.transform.LookAt(_screenWorldPosition);
                        break;
                }

                if (_particleEffect != null && _parent != null)
                    _particleEffect.transform.SetParent(_parent, true);
                // The prefab root must carry a ParticleSystem, because only the root is searched
                // here.
                _particleEffect.GetComponent<ParticleSystem>().Play();

                ParticleSystemAutoDestroy component = _particleEffect.GetComponent<ParticleSystemAutoDestroy>();
                if (component != null)              
                    component.onDestroy = OnDone;
            }
        }

        public void Remove()
        {
            // If the auto-destroy component is present, destroying the object also triggers
            // OnDone.
            GameObject.Destroy(_particleEffect);
        }
        

    }
}
