/*
 * Builds enclosure entities from a template and saved record by attaching a fixed set of modules
 * in a set order. The data provider, pin module, border and container are created first because
 * later modules receive them in their constructors; the container also loads its contained
 * entities before the need, tracker and action-spot modules use it. The food, care and play need
 * modules and the path-network connection are only added when the current park instance is the
 * player's own. ModifyData copies the template id and base space into a new enclosure's data.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Scripts.Motion;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Entities;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.Enclosures.ActionSpots;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.PushNotifications;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.WebServices.Batches;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
	public class EnclosureFactory : GenericFactory<VOEnclosureTemplate, VOEnclosure>
	{
		/// <summary>
		/// Services kept from the constructor and handed to the modules created in AddModules.
		/// </summary>
		IBalanceProvider _balanceProvider;
        IConstructionManager _constructionManager;
		IExtensionManager _extensions;
		IInputManager _inputManager;
		IPushNotificationsManager _pushNotifications;
		ISettingsManager _settingsManager;
        IStageManager _stageManager;
	
		public EnclosureFactory(IInstanceManager instanceManager, IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager, IDialogueManager dialogueManager, IExtensionManager extensions, IInputManager inputManager, IStageManager stageManager, IUnlockManager unlockManager, IBalanceProvider balanceProvider, ISettingsManager settingsManager, IConstructionManager constructionManager, IPushNotificationsManager pushNotifications) : base(messageBus, "enclosure", executionBatchManager, soundManager, dialogueManager, instanceManager, unlockManager)
		{
			this._instanceManager = instanceManager;
			this._extensions = extensions;
			this._inputManager = inputManager;
			this._stageManager = stageManager;
			_balanceProvider = balanceProvider;
			_settingsManager = settingsManager;
			_constructionManager = constructionManager;
			_pushNotifications = pushNotifications;
		}

		/// <summary>
		/// This factory handles only the Enclosure construction category.
		/// </summary>
		public override bool BuildsFromConstructionCategory(ConstructionCategory category)
		{
			return category == ConstructionCategory.Enclosure;
		}

		protected override void AddModules(GameEntity entity, VOEnclosureTemplate enclosure, VOEnclosure data, GameObjectDefinition gameObjectDefinition)
		{
			// The base modules are attached first, then the enclosure-specific ones.
			base.AddModules(entity, enclosure, data, gameObjectDefinition);
			
			// The data provider is kept in a local because the container, need and tracker modules
			// below receive it.
			var enclosureModule = new EnclosureDataProvider(entity, enclosure, data, _executionBatchManager, this._inputManager, _messageBus, _unlockManger);
			entity.AddModule(enclosureModule);
			entity.AddModule(new EnclosurePlacableModule(entity, _instanceManager, _balanceProvider, _extensions));
			entity.AddModule(new EntityPlacementModule(_inputManager, true, _messageBus));

			// The border module is passed into the stage module, so it must exist before that
			// module is made.
			var border = new BorderModule();
			entity.AddModule(border);
			entity.AddModule(new EnclosureStageModule(_stageManager, border, _inputManager));
			// One pin module is shared by the construction, need, tracker and path-connection
			// modules.
			var pinModule = new PinModule(_messageBus, _instanceManager);
			entity.AddModule(pinModule);
			entity.AddModule(new EntityConstructionModule(enclosure, data, "Enclosure", pinModule, _settingsManager,
				_constructionManager, _messageBus, _soundManager, _pushNotifications));
			var container = new EnclosureContainerModule(enclosureModule, entity, _messageBus);
			entity.AddModule(container);
			// The container fills itself from the current instance's entity manager right away, so
			// later modules that take it start with the animals and objects already inside.
			container.InitializeContainedEntities(_instanceManager.Current.EntityManager);
			// The need modules are only attached in the player's own park.
			if (_instanceManager.Current.IsOwn)
			{
				entity.AddModule(new EnclosureNeedFoodModule(_inputManager, _messageBus, enclosureModule, container, pinModule));
				entity.AddModule(new EnclosureNeedCareModule(_inputManager, _messageBus, enclosureModule, container, pinModule));
				entity.AddModule(new EnclosureNeedPlayModule(_inputManager, _messageBus, enclosureModule, container, pinModule));
			}

			// The tracker gets the IsOwn flag, so it is built for every instance but knows whether
			// the park is the player's own.
			var animalsInEnclosureTracker = new AnimalsInEnclosureTrackerModule(container, enclosureModule, pinModule, _messageBus, _instanceManager.Current.IsOwn);
			entity.AddModule(animalsInEnclosureTracker);
			entity.AddModule(new EnclosureActionSpotProviderModule(_instanceManager.Current.PathManager, container, animalsInEnclosureTracker));
			if (_instanceManager.Current.IsOwn)
			{
				entity.AddModule(new PathNetworkConnectionModule(data, _messageBus, _instanceManager.Current.PathManager, pinModule));
			}

			// Ground and border material names come from the template id, e.g. id savanna gives
			// "enclosures.ground_savanna" and "transitions.border_savanna".
			entity.AddModule(new GroundModule() { MaterialName = "enclosures.ground_" + (string)enclosure.Id, TransitionMaterialName = "transitions.border_" + (string)enclosure.Id });
		}

		protected override void ModifyData(VOEnclosureTemplate template, VOEnclosure data)
		{
			// After the base changes, the record gets its enclosure id and starting space from the
			// template.
			base.ModifyData(template, data);
			data.enclosure_id = template.Id;
			data.Space = template.Space;
		}
	}
}
