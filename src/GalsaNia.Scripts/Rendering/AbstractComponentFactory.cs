using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Scripts.Rendering
{
    /// <summary>
    /// Base of the factories building an entity's visual components; the visual elements
    /// (billboards of a resource pack's sprites) are made by the visual element factory.
    /// </summary>
    public abstract class AbstractComponentFactory : IComponentFactory
    {
        protected readonly IVisualElementFactory _factory;

        protected AbstractComponentFactory(IVisualElementFactory factory)
        {
            _factory = factory;
        }

        public abstract void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentRef componentref);

        /// <summary>Puts the sprite of the component's resource pack on the game object.</summary>
        protected void CreateVisualObject(GameObject gameObject, GameObjectComponentRef componentRef, GameEntity entity, string spriteName)
        {
            _factory.CreateVisualElement(gameObject, componentRef.resourcePack, spriteName, entity);
        }
    }
}
