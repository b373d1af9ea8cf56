/*
 * Component factory that passes the component reference and its skin straight to the base
 * CreateVisualObject, with no setup of its own.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Scripts.Rendering
{
    public class ObjectComponentFactory : AbstractComponentFactory
    {
        public ObjectComponentFactory(IVisualElementFactory factory) : base(factory)
        {
        }

        public override void CreateComponent(GameObject gameObject, GameEntity entity,
            GameObjectComponentRef componentref)
        {
            // The skin comes from the component reference itself rather than from the entity.
            CreateVisualObject(gameObject, componentref, entity, componentref.skin);
        }
    }
}
