/*
 * Builds standalone GameEntity instances for showing an animal or a player avatar in the UI. Each
 * factory gives the entity a simple spatial module, a mesh render module, a template-name stub, an
 * animation module and a motion module. It then creates a static GameObject and links it to the
 * entity through GameEntityComponent. Next it builds the definition's components under that object
 * with a component factory and moves every direct child to the local origin. Finally it stores the
 * GameObject as the renderer's PrefabInstance, which UIGameEntityView reads to display the entity
 * and later disposes.
 */
using System;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

using GalsaNia.Scripts.Motion;
using GalsaNia.Scripts.Rendering;

using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Avatar;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Animals.Modules;

using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;

using UnityEngine;

namespace GalsaNia.Scripts.UI
{
    public static class UIGameEntityRenderer
    {
        public static GameEntity CreateGameObject(GameEntityType type, string id, string state)
        {
            IServiceLocator sl = ServiceLocator.Instance;
            IGameObjectDefinitionRepositoryManager gorm = sl.GetService<IGameObjectDefinitionRepositoryManager>();

            var ge = new GameEntity();
            ge.Spatial = new SimpleSpatialModule( ge );
            ge.Renderer = new MeshRenderModule( sl.GetService<IMessageBus>() );
            ge.AddModule(new TemplateNameProviderStubModule( type, id ));
            ge.AddModule( new AnimationModule());
            // The definition is looked up in the "animal" repository whatever type is passed. It
            // is added as a module after the GameObject is created.
            var gameObjectDefinition = gorm.GetGameObjectDefinition( "animal", id);
            // The name joins type and id so the preview can be told apart in the scene hierarchy.
            GameObject objToRender = new GameObject("ui."+type+"."+id);
            objToRender.isStatic = true;
            objToRender.AddComponent<GameEntityComponent>().GameEntity = ge;
            ge.AddModule(gameObjectDefinition);

            // Only animals get a motion module, and that module needs the stage manager.
            if (type == GameEntityTypeZoo.ANIMALS)
            {
                ge.AddModule(new AnimalMotionModule(ServiceLocator.Instance.GetService<IStageManager>()));
            }

            // Only components whose state string equals the requested state and whose type is
            // "object" or "agent" are built. Agents use the agent render component and objects use
            // the park one; all others are skipped.
            foreach (var c in gameObjectDefinition.Components)
            {
                if (c.state != state)
                {
                    continue;
                }
                if (c.type == "object" || c.type == "agent")
                {
                    ObjectComponentFactory factory = c.type == "agent" ? new ObjectComponentFactory(AgentRenderComponent.Instance) : new ObjectComponentFactory(ParkRenderComponent.Instance);
                    factory.CreateComponent(objToRender, ge, c);
                }
            }
            // Only direct children are reset, so each built component sits at the root's origin
            // while deeper offsets are kept.
            foreach (Transform child in objToRender.transform)
            {
                child.localPosition = Vector3.zero;
            }

            // Renderer was assigned a MeshRenderModule above, so this as-cast yields that module.
            MeshRenderModule meshRenderer = (ge.Renderer as MeshRenderModule);
            meshRenderer.PrefabInstance = objToRender;

            return ge;
        }

        /// <summary>
        /// Follows the same steps as CreateGameObject for a player avatar. The definition is picked
        /// by gender: a gender named Male gives "friend_visitor_male". Every component is built
        /// with no state filter, and the root is placed at position, which is the origin by
        /// default.
        /// </summary>
        public static GameEntity CreateAvatar(VOAvatar avatar, Vector3 position = default(Vector3))
        {
            IServiceLocator serviceLocator = ServiceLocator.Instance;

            var gameObjectDefinitionRepositoryManager = serviceLocator.GetService<IGameObjectDefinitionRepositoryManager>();
            var avatarManager = serviceLocator.GetService<IAvatarManager>();

            var gameEntity = new GameEntity();
            gameEntity.Spatial = new SimpleSpatialModule(gameEntity);
            gameEntity.Renderer = new MeshRenderModule(serviceLocator.GetService<IMessageBus>());
            // Null entity type, so this stub reports no type.
            gameEntity.AddModule(new TemplateNameProviderStubModule(null, "friend_visitor"));
            gameEntity.AddModule(new AvatarModule(avatar, avatarManager));
            
			var avatarObjectDefinition = gameObjectDefinitionRepositoryManager.GetGameObjectDefinition("friendvisitor" ,"friend_visitor_" + avatar.Gender.ToString().ToLower());
            gameEntity.AddModule(avatarObjectDefinition);
            gameEntity.AddModule(new AnimationModule());
            gameEntity.AddModule(new VisitorMotionModule());

            var componentFactory = new AvatarComponentFactory(AgentRenderComponent.Instance);

            var gameObject = new GameObject("ui.avatar");
            // The root is positioned before components are built, so the children reset to zero
            // below end up at this position.
            gameObject.transform.position = position;
            gameObject.isStatic = true;
            gameObject.AddComponent<GameEntityComponent>().GameEntity = gameEntity;

            foreach (var c in avatarObjectDefinition.Components)
            {
                componentFactory.CreateComponent(gameObject, gameEntity, c);
            }
            foreach (Transform child in gameObject.transform)
            {
                child.localPosition = Vector3.zero;
            }

            MeshRenderModule meshRenderer = (gameEntity.Renderer as MeshRenderModule);
            meshRenderer.PrefabInstance = gameObject;

            return gameEntity;
        }
    }
}
