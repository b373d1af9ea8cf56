/*
 * Spawns a named prefab at a start position, puts the sprite into its child Image and clears its
 * child Text. It then hands the flight to the prefab's RandomMoveTo component, which moves the
 * object to the target and calls OnDone. The layer defaults to Overlay, so EffectManager parents
 * the effect under OverlayParent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public class MoveSpriteVisualEffect : AbstractPrefabVisualEffect
    {
        private Sprite _sprite;
        protected Vector3 _from;
        protected Vector3 _to;
        private GameObject go;
        private string _effectPrefab;

        private EffectLayer _layer;
        public override EffectLayer Layer
        {
            get { return _layer; }
        }

        /// <summary>
        /// This constructor leaves the sprite, positions and prefab name at their defaults and the
        /// layer at the enum's first value.
        /// </summary>
        public MoveSpriteVisualEffect() { }


        public MoveSpriteVisualEffect(Sprite sprite, Vector3 from, Vector3 to, EffectLayer layer = EffectLayer.Overlay, string effectPrefab = "DroppedResourceEffect")
        {
            _sprite = sprite;
            _from = from;
            _to = to;
            _effectPrefab = effectPrefab;
            _layer = layer;
        }


        protected RandomMoveTo Instantiate()
        {
            go = Instantiate(_effectPrefab);
            go.transform.position = _from;

            // The prefab needs child Image, Text and RandomMoveTo components; each one is looked
            // up with GetComponentInChildren.
            Image img = go.GetComponentInChildren<Image>();
            img.sprite = _sprite;

            go.GetComponentInChildren<Text>().text = string.Empty;
            
            RandomMoveTo moveComponent = go.GetComponentInChildren<RandomMoveTo>();
            return moveComponent;
        }

        public override void Start()
        {
            RandomMoveTo components = Instantiate();
            // The arguments mean no random side offset, OnDone as the completion callback, no drop
            // animation and shake enabled. The result is a direct tween to _to followed by a shake
            // and a shrink.
            components.StartMove(_to, false, OnDone, false, true);
        }
    }   
}
