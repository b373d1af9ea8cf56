/*
 * Builds building entities from templates by extending the generic factory. ModifyData seeds the
 * records of new buildings, and AddModules wires modules according to the template's building
 * type. One PinModule is created per entity and handed to the store, breeding, waste bin, ticket
 * office, path connection and construction modules, so all of their pins go through one provider.
 * Ticket offices get an action-spot provider and skip the placement, construction and shop modules
 * that every other building type receives. Two managers are fetched from the service locator
 * instead of being injected.
 */
namespace GalsaNia.Quatatia.Park.Factories
{
  using System.Collections.Generic;
  using GalsaNia.Core.Game.Entities;
  using GalsaNia.Core.Game.Entities.Modules;
  using GalsaNia.Core.Game.Input;
  using GalsaNia.Core.Messages;
  using GalsaNia.Core.Service;
  using GalsaNia.Quatatia.Services;
  using GalsaNia.Quatatia.Modules.Breeding;
  using GalsaNia.Quatatia.Modules.Construction;
  using GalsaNia.Quatatia.Modules.Construction.Entities;
  using GalsaNia.Quatatia.Modules.Dialogues;
  using GalsaNia.Quatatia.Modules.Employees;
  using GalsaNia.Quatatia.Modules.Extension;
  using GalsaNia.Quatatia.Modules.Interaction;
  using GalsaNia.Quatatia.Modules.Items.Products;
  using GalsaNia.Quatatia.Modules.Mongo;
  using GalsaNia.Quatatia.Modules.PathNetwork;
  using GalsaNia.Quatatia.Modules.Settings;
  using GalsaNia.Quatatia.Modules.Shop;
  using GalsaNia.Quatatia.Modules.Sound;
  using GalsaNia.Quatatia.Modules.Statistics;
  using GalsaNia.Quatatia.Modules.TicketOffice;
  using GalsaNia.Quatatia.Modules.Unlocking;
  using GalsaNia.Quatatia.Modules.Upgrades;
  using GalsaNia.Quatatia.Modules.Visitors;
  using GalsaNia.Quatatia.Modules.Visitors.Purchase;
  using GalsaNia.Quatatia.Modules.Waste.Entities;
  using GalsaNia.Quatatia.Park.Buildings.Stores;
  using GalsaNia.Quatatia.Park.EntityModules;
  using GalsaNia.Quatatia.Payment;
  using GalsaNia.Quatatia.User.Level;
  using GalsaNia.Quatatia.Modules.PushNotifications;
  using GalsaNia.Quatatia.WebServices.Batches;

  /// <summary>
  /// The "buildings" resource prefix makes sprite names of the form "buildings.&lt;templateId&gt;".
  /// </summary>
  public class BuildingFactory : GenericFactory<VOBuildingTemplate, VOBuilding>
  {
    private IPaymentManager _paymentManger;
    private IExtensionManager _extensionManager;
    private IInputManager _inputManager;
    private IVisitorPurchaseManager _visitorPurchaseManager;
    private IConstructionManager _constructionManager;
    private IProductManager _productManager;
    private IShopManager _shopManager;
    private IUserLevelProvider _userLevelProvider;
    private IBreedingManager _breedingManager;
    private IBalanceProvider _balanceProvider;
    private ISettingsManager _settingsManager;
    private ITicketOfficeManager _ticketOfficeManager;
    private IVisitorManager _visitorManager;
    private IGameConstants _gameConstants;
    private IStatistics _statistics;
    private IPushNotificationsManager _pushNotifications;

    public BuildingFactory(IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager, IInstanceManager instanceManager,
      IDialogueManager dialogueManager, IInputManager inputManager, IVisitorPurchaseManager visitorPurchaseManager, IShopManager shopManager,
      IProductManager productManager, IUserLevelProvider userLevelProvider, IConstructionManager construtionManager, IBreedingManager breedingManager,
      IUnlockManager unlockManager, IBalanceProvider balanceProvider, ISettingsManager settingsManager, ITicketOfficeManager ticketOfficeManager,
        IVisitorManager visitorManager,
      IGameConstants gameConstants, IStatistics statistics, IPushNotificationsManager pushNotifications)
      : base(messageBus, "buildings", executionBatchManager, soundManager, dialogueManager, instanceManager, unlockManager)
    {
      // These two come from ServiceLocator at construction time, so both services must already be
      // registered when the factory is created.
      _paymentManger = ServiceLocator.Instance.GetService<IPaymentManager>();
      _extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();

      _inputManager = inputManager;

      _visitorPurchaseManager = visitorPurchaseManager;
      _constructionManager = construtionManager;
      _productManager = productManager;
      _shopManager = shopManager;
      _userLevelProvider = userLevelProvider;

      _breedingManager = breedingManager;

      _balanceProvider = balanceProvider;
      _settingsManager = settingsManager;

      _ticketOfficeManager = ticketOfficeManager;
      _visitorManager = visitorManager;
      _gameConstants = gameConstants;
      _statistics = statistics;
      _pushNotifications = pushNotifications;
    }

    /// <summary>
    /// Overrides the base default of false. This factory claims only the Building construction
    /// category.
    /// </summary>
    public override bool BuildsFromConstructionCategory(ConstructionCategory category)
    {
      return (category == ConstructionCategory.Building);
    }

    protected override void AddModules(GameEntity entity, VOBuildingTemplate template, VOBuilding data, GameObjectDefinition gameObjectDefinition)
    {
      // The base adds the spatial publisher, sound, render state and interaction modules before
      // anything below.
      base.AddModules(entity, template, data, gameObjectDefinition);

      // Created once and passed to several modules below, so they all share one pin provider and
      // position.
      var pinModule = new PinModule(_messageBus, _instanceManager);

      entity.AddModule(new GenericEntityPlacableModule(entity, _instanceManager, true, _balanceProvider, _extensionManager));
      entity.AddModule(pinModule);

      // Built before the upgrade and type-specific modules because they take it as a constructor
      // argument.
      var dataProvider = new BuildingDataProvider(entity, template, data, _executionBatchManager, _messageBus, _extensionManager, _unlockManger, _statistics);
      entity.AddModule(dataProvider);

      // For new entities ModifyData has already set data.Upgrades to an empty list. For loaded
      // entities it comes from the saved record.
      if (template.upgrades != null)
      {
        var upgradeModule = new UpgradeModule("building", template.upgrades, data.Upgrades, dataProvider, _messageBus, _paymentManger, _userLevelProvider, true, _settingsManager, _constructionManager, _pushNotifications);
        entity.AddModule(upgradeModule);
      }

      // Navigation rects are added only when the definition declares walkable cells.
      if (gameObjectDefinition.WalkableCells != null)
      {
        entity.AddModule(new NavRectsEntityModule(_instanceManager.Current.PathManager, entity));
      }

      // A store module needs both the STORE type and store_info. A STORE template without
      // store_info gets neither this module nor the path connection.
      if (template.building_type == BuildingType.STORE && template.store_info != null)
      {
        entity.AddModule(new StoreModule(dataProvider, _visitorPurchaseManager, _instanceManager.Current.PathManager, pinModule, _messageBus, _gameConstants));

        // The path network connection is added only in the player's own park.
        if (_instanceManager.Current.IsOwn)
        {
          entity.AddModule(new PathNetworkConnectionModule(data, _messageBus, _instanceManager.Current.PathManager, pinModule));
        }
      }

      if (template.building_type == BuildingType.EMPLOYEE)
      {
        entity.AddModule(new EmployeeBuildingModule(dataProvider, _messageBus));
      }

      if (template.building_type == BuildingType.BREEDING)
      {
        entity.AddModule(new BreedingBuildingModule(dataProvider, pinModule, _messageBus, _breedingManager));
      }

      if (template.building_type == BuildingType.WASTE_BIN)
      {
        entity.AddModule(new WasteBinModule(dataProvider, _instanceManager.Current.PathManager, pinModule));
      }

      // Ticket offices get TicketOfficeModule and WorldActionSpotProviderModule. Every other type
      // takes the else branch.
      if (template.building_type == BuildingType.TICKET_OFFICE)
      {
        entity.AddModule(new TicketOfficeModule(dataProvider, pinModule, _ticketOfficeManager, _visitorManager, _gameConstants, _messageBus));
        entity.AddModule(new WorldActionSpotProviderModule(_instanceManager.Current.PathManager));
      }
      else
      {
        entity.AddModule(new EntityPlacementModule(_inputManager, true, _messageBus, 2));

        // The construction module is added only when the template has a positive construction
        // time.
        if (template.ConstructionTime > 0)
        {
          entity.AddModule(new EntityConstructionModule(template, data, "Building", pinModule, _settingsManager, _constructionManager, _messageBus, _soundManager, _pushNotifications));
        }

        entity.AddModule(new ShopEntityModule(dataProvider, _messageBus, _inputManager, _shopManager, _productManager, _userLevelProvider, _constructionManager, _unlockManger));
      }
    }

    /// <summary>
    /// Runs only for newly created entities, because GenericFactory.CreateEntity calls it only when
    /// isNew is true.
    /// </summary>
    protected override void ModifyData(VOBuildingTemplate template, VOBuilding data)
    {
      base.ModifyData(template, data);

      // Falls back to the template id when the record has no building id.
      if (string.IsNullOrEmpty(data.building_id))
      {
        data.building_id = template.Id;
      }

      if (template.EmployeeSlots != null)
      {
        // Creates one slot per template slot, each with a fresh id, no team assigned, and its
        // unlocked state taken from the template.
        var slots = new List<VOEmployeeSlot>();

        foreach (var slotTemplate in template.EmployeeSlots)
        {
          slots.Add(new VOEmployeeSlot()
            {
              Id = MongoId.CreateNew(),
              EmployeeTeamId = null,
              Unlocked = slotTemplate.InitiallyUnlocked,
              TemplateId = slotTemplate.SlotId
            }
          );
        }

        data.EmployeeSlots = slots;
      }

      if (template.store_info != null)
      {
        // Stores start with no money and the template's money cap.
        data.StoreInfo = new VOStore()
          {
            Money = 0,
            MoneyCap = template.store_info.MoneyCap
          };
      }

      if (template.upgrades != null)
      {
        // Upgrades start as an empty list at stage 0.
        data.Upgrades = new List<VOUpgrade>();
        data.UpgradeStage = 0;
      }
    }
  }
}
