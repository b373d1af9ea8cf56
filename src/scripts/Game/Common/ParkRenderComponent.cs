/*
 * Renders park entities by extending EntityRenderComponent and also acts as the static visual
 * element factory. Init registers component factories keyed by component type. RecreateVisuals
 * uses those factories to build the components that an entity's GameObjectDefinition lists for its
 * current render state. CustomizePrefab wires an instantiated prefab to its entity: the animation
 * controller, the starting visual state or animation from the render module's state info, the
 * animation event relay and the attachment controllers.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Scripts.Rendering;
using GalsaNia.Unity.AnimationSystem;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Quatatia.Park;
using UnityEngine;

internal class ParkRenderComponent : EntityRenderComponent, IVisualElementFactory {

	public static IVisualElementFactory Instance;

	private readonly System.Collections.Generic.Dictionary<string, IComponentFactory> _componentFactories = new System.Collections.Generic.Dictionary<string, IComponentFactory>();

	protected override void Init() {
		base.Init();
		// Factories are keyed by the component ref type, and "animatedobject" shares the same
		// instance as the object factory.
		_componentFactories["object"] = new ObjectComponentFactory(this);
		_componentFactories["animatedobject"] = _componentFactories["object"];
		_componentFactories["fence"] = new FenceComponentFactory(this);
		_componentFactories["scatterobject"] = new ScatterObjectFactory(this);
		_layerName = "GameObject";
		// The static Instance points at whichever component ran Init last.
		Instance = this;
	}

	protected override void CustomizePrefab(GameObject instance, GameEntity entity) {
		base.CustomizePrefab(instance, entity);
		var controller = instance.GetComponent<AutoAnimationController>();
		// Prefabs without an AutoAnimationController get no animation, event relay or attachment
		// setup.
		if (controller != null) {
			var animationModule = entity.GetModule<AnimationModule>();
			animationModule.Controller = controller;
		    controller.Initialize(instance.GetComponentInChildren<SimpleMecanimAnimationPlayer>(), _animationRepository.GetAnimationResourceProvider(entity.GetModule<ITemplateNameProviderModule>().TemplateName), new AnimationFilter());

			var render = entity.Renderer as MeshRenderModule;
			var currentAnimaionSetup = render.GetStateInfo(entity.Renderer.State);

			// The state info for the renderer's current state decides the starting visual state
			// and animation, and each one is skipped when it is empty.
			if (currentAnimaionSetup != null && currentAnimaionSetup.VisualState != null && currentAnimaionSetup.VisualState != string.Empty)
				animationModule.SetVisualState(currentAnimaionSetup.VisualState, currentAnimaionSetup.NextState, true);
			if (currentAnimaionSetup != null && currentAnimaionSetup.Animation != null && currentAnimaionSetup.Animation != string.Empty)
				animationModule.PlayAnimation(currentAnimaionSetup.Animation, currentAnimaionSetup.NextState, false);

			var eventRelay = instance.GetComponent<GalsaNia.Scripts.Animations.AnimationEventHandler>();
			if (eventRelay != null)
				eventRelay.Entity = entity;

			AttachmentModule attachmentModule;
			if(entity.HasModule<AttachmentModule>(out attachmentModule)) {
				// Attachment controllers are collected from the whole prefab hierarchy.
				attachmentModule.InitAttachmentContollers(instance.GetComponentsInChildren<AttachmentController>());
			}

		}
	}

	protected override void RecreateVisuals(GameObject gameObject, GameEntity entity) {
		var specialComponentAdded = false;
		var gameObjectDefinition = entity.GetModule<GameObjectDefinition>();
		if (gameObjectDefinition != null) {
			foreach (var componentref in gameObjectDefinition.Components) {
				// Components bound to the current render state take precedence. For example, with
				// one ref for a null state and one for the current state, only the second is
				// created. Refs with a null state are used only when no ref matches the current
				// state.
				if (componentref.state == entity.Renderer.State) {
					CreateComponent(gameObject, entity, componentref);
					specialComponentAdded = true;
				}
			}

			if (!specialComponentAdded) {
				foreach (var componentref in gameObjectDefinition.Components) {
					if (componentref.state == null) {
						CreateComponent(gameObject, entity, componentref);
					}
				}
			}
		}
	}

	private void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentRef componentref) {
		IComponentFactory factory;
		// A ref whose type has no registered factory is skipped without an error.
		if (_componentFactories.TryGetValue(componentref.type, out factory)) {
			factory.CreateComponent(gameObject, entity, componentref);
		}
	}

	public void CreateVisualElement(GameObject gameObject, string resourcePack, string spriteName, GameEntity entity) {
		// Delegates to TryToApplyPrefab on the given GameObject, passing the sprite name before
		// the resource pack.
		TryToApplyPrefab(gameObject, spriteName, resourcePack, entity);
	}

}
