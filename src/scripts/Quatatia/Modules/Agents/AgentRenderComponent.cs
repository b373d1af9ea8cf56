/*
 * Builds and drives the visuals of agent and avatar entities. Init registers this component as the
 * shared instance and the actor factory config, maps component types to factories, and subscribes
 * to the all-initialized message. RecreateVisuals sends each of an entity's component refs to the
 * matching factory. CustomizePrefab then wires a spawned prefab to the entity's modules: its own
 * material copy with colors, mesh combining, attachments, the animation controller and the agent
 * controller. After the app is initialized, TimedUpdate advances every active agent that is inside
 * the camera frustum, and it stops again on de-initialization.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Scripts.Animations;
using GalsaNia.Scripts.Rendering;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Quatatia.Modules.Avatar;
using GalsaNia.Quatatia.Modules.Visitors;
using UnityEngine;
using GalsaNia.Unity.AnimationSystem;
using GalsaNia.Quatatia.Park;
using System.Linq;
using System.Collections.Generic;
using GalsaNia.Assets.Scripts.Actors;


namespace GalsaNia.Quatatia.Modules.Agents
{
	internal class AgentRenderComponent : EntityRenderComponent, IVisualElementFactory, IActorFactoryConfig
	{
		private enum ParticleSpeed
		{
			standard = 1,
			deselected = 3
		}
		public static AgentRenderComponent Instance;
		/// <summary>
		/// One generator shared by every instance, used to pick palette indices.
		/// </summary>
		public static System.Random _rand = new System.Random();

		/// <summary>
		/// Palettes sampled in CustomizePrefab when a ColorSchemeModule asks for random colors.
		/// Each one must be non-empty there, because Next(0, Length) needs at least one entry to
		/// index.
		/// </summary>
		public Color[] SkinColors;
		public Color[] HairColors;
		public Color[] ClothUpperColors;
		public Color[] ClothLowerColors;
		public Color[] ShoeColors;
		public Color[] MiscColors;

		public Material AdditiveSpriteMaterial;
		public Material ColoredSpriteMaterial;

		private Camera _camera;
		private Plane[] _planes;
		/// <summary>
		/// Set by the all-initialized message and cleared on de-initialization; TimedUpdate only
		/// advances agents while it is true.
		/// </summary>
		private bool _appInitialized;

		/// <summary>
		/// Keyed by GameObjectComponentRef.type. Types with no entry are skipped in
		/// CreateComponent.
		/// </summary>
		private readonly Dictionary<string, IComponentFactory> _componentFactories = new Dictionary<string, IComponentFactory>();

		protected override void Init()
		{
			base.Init();

			Instance = this;
			ActorFactory.SetFactoryConfig(this);

			_componentFactories["agent"] = new ObjectComponentFactory(this);
			_componentFactories["avatar"] = new AvatarComponentFactory(this);

			_layerName = "Agent";
			_camera = Camera.main;

			_eventBus.Subscribe<AllInitializedMessage>(OnAllInitialized);
		}

		private void OnAllInitialized(AllInitializedMessage obj)
		{
			_appInitialized = true;
		}

		protected override void OnDeInitializeApp(DeInitializeApplicationMessage message)
		{
			base.OnDeInitializeApp(message);

			_appInitialized = false;
		}

		/// <summary>
		/// Only component refs whose state equals the renderer's current state are built. A
		/// definition holding refs for several states therefore shows only the active one.
		/// </summary>
		protected override void RecreateVisuals(GameObject gameObject, GameEntity entity)
		{
			GameObjectDefinition doc = entity.GetModule<GameObjectDefinition>();
			if (doc != null)
			{
				foreach (GameObjectComponentRef cref in doc.Components)
				{
					if (cref.state == entity.Renderer.State)
					{
						CreateComponent(gameObject, entity, cref);
					}
				}
			}
		}

		private void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentRef componentref)
		{
			string type = componentref.type;
			if (_componentFactories.ContainsKey(type))
			{
				_componentFactories[type].CreateComponent(gameObject, entity, componentref);
			}
		}

		public void CreateVisualElement(GameObject gameObject, string resourcePack, string spriteName, GameEntity entity)
		{
			TryToApplyPrefab(gameObject, spriteName, resourcePack, entity);
		}


		protected override void CustomizePrefab(GameObject instance, GameEntity entity)
		{
			base.CustomizePrefab(instance, entity);

			SkinnedMeshRenderer smr = instance.GetComponentInChildren<SkinnedMeshRenderer>();
			if (smr != null && !entity.HasModule<AnimalDataProvider>())
			{
				// new Material makes a per-agent copy, so setting colors on it does not recolor
				// every agent that shares the original asset.
				Material weirdMat = smr.sharedMaterial;
				Material m = new Material(weirdMat);

				if (entity.HasModule<ColorSchemeModule>())
				{
					ColorSchemeModule csm = entity.GetModule<ColorSchemeModule>();
					// Assigning the material first pushes the module's stored colors into it. The
					// random picks below then go through the color setters, which write straight
					// into this material.
					csm.ColorableMaterial = m;

					if (csm.UseRandomColors)
					{
						csm.HairColor = HairColors[_rand.Next(0, HairColors.Length)];
						csm.SkinColor = SkinColors[_rand.Next(0, SkinColors.Length)];
						csm.ShoeColor = ShoeColors[_rand.Next(0, ShoeColors.Length)];
						csm.MiscColor = MiscColors[_rand.Next(0, MiscColors.Length)];
						csm.ClothColor = ClothUpperColors[_rand.Next(0, ClothUpperColors.Length)];
						csm.ClothLowerColor = ClothLowerColors[_rand.Next(0, ClothLowerColors.Length)];
					}
				}

				MeshCombiner combiner = instance.GetComponent<MeshCombiner>();
				if (combiner != null)
				{
					// The combined mesh gets the same colored copy, so the combined result keeps
					// the per-agent colors.
					combiner.Combine(m);
				}
			}

			AnimationEventHandler aeh = instance.GetComponent<AnimationEventHandler>();
			if (aeh != null)
			{
				aeh.Entity = entity;
			}

			AttachmentModule am;
			if (entity.HasModule<AttachmentModule>(out am))
			{
				am.InitAttachmentContollers(instance.GetComponentsInChildren<AttachmentController>());
				am.SetAnimationRepository(_animationRepository);
			}

			AutoAnimationController aac = instance.GetComponent<AutoAnimationController>();

			if (aac != null)
			{
				// Default bundle id is the instance name without "_prefab", for example
				// "guest_prefab" becomes "guest". A component ref whose skin equals the instance
				// name and has a non-empty animationBundleId overrides it.
				string bundleId = instance.name.Replace("_prefab", string.Empty);
				GameObjectDefinition gameObjectDefinition = entity.GetModule<GameObjectDefinition>();
				GameObjectComponentRef componentReference = gameObjectDefinition.Components.FirstOrDefault(e => e.skin == instance.name);

				if(componentReference != null && !string.IsNullOrEmpty(componentReference.animationBundleId))
				{
					bundleId = componentReference.animationBundleId;
				}
				
				IAnimationPlayer animationPlayer = instance.GetComponentInChildren<IAnimationPlayer>();
				IAnimationResourceProvider stateMatchProvider = _animationRepository.GetAnimationResourceProvider(bundleId);
				aac.Initialize(animationPlayer, stateMatchProvider, new AnimationFilter());

				// Entities with an AnimalDataProvider are not forced into the "default" visual
				// state here.
				if (!entity.HasModule<AnimalDataProvider>())
				{
					aac.SetVisualState("default", null, false);
				}
			}

			if (entity.HasModule<AgentModule>())
			{
				AgentModule am2 = entity.GetModule<AgentModule>();
				am2.Controller = instance.GetComponentInChildren<IAgentController>();

				if (am2.Controller != null)
				{
					am2.Controller.Entity = entity;
				}
			}

			if (entity.HasModule<AnimationModule>())
			{
				AnimationModule anim = entity.GetModule<AnimationModule>();
				anim.Controller = aac;
			}
		}

		public override bool TimedUpdate(float dtime)
		{
			if (_appInitialized)
			{
				UpdateAgents(dtime);
			}

			return base.TimedUpdate(dtime);
		}

		/// <summary>
		/// Frustum planes are recomputed only while the camera is enabled; otherwise the last
		/// computed planes are reused for culling. Every child of this transform is expected to
		/// carry an AgentEntityComponent. Only Active agents that ShouldCull does not reject get
		/// Advance(dtime).
		/// </summary>
		private void UpdateAgents(float dtime)
		{
			if (_camera.enabled)
			{
				_planes = GeometryUtility.CalculateFrustumPlanes(_camera);
			}

			foreach (Transform child in transform)
			{
				AgentEntityComponent agent = child.gameObject.GetComponent<AgentEntityComponent>();
				if (agent.GameEntity.CurrentState == GameEntityState.Active && !agent.AgentModule.ShouldCull(_planes))
				{
					agent.AgentModule.Advance(dtime);
				}
			}
		}
	}
}
