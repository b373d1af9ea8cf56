/*
 * Builds the game's service wiring and a small key-value configuration. LoadConfig parses the
 * given text with XmlGraphSerializerFactory into a tree rooted at "config", appends fixed retry
 * and timeout nodes, and then creates ConfigData. HasValue and GetValue read child nodes of that
 * tree and report nothing before it is loaded. ConfigureServiceLocator registers each service type
 * with the type that serves it, mostly as singletons. RegisterManifestLoaders then resolves
 * several of those services and hands them to the manifest loader under section names, so it has
 * to run after the registrations.
 */
using System;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.LoginReward;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Preview;
using GalsaNia.Quatatia.Modules.PushNotifications;
using GalsaNia.Quatatia.Modules.Rating;
using GalsaNia.Quatatia.Modules.RewardCalendar;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Support;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.TicketOffice;
using GalsaNia.Quatatia.Modules.Tips;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Modules.UIManagement;
using GalsaNia.Quatatia.Modules.ZooLevel;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Visitors.Desires;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Achievements.MobilePlatforms;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Consumables;
using GalsaNia.Quatatia.Modules.Items.Crafting;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Minigames;
using GalsaNia.Quatatia.Modules.Popularity;
using GalsaNia.Quatatia.Modules.Avatar;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Waste;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures.Rendering;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Payment.Premium;
using GalsaNia.Quatatia.Payment.SpecialOffers;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Scripts.Motion;
using GalsaNia.Scripts.Rendering;
using Assets.Quatatia.Modules.Animation;
using Quatatia.Alvario.Ads;
using GalsaNia.Quatatia.Games.Zoo2.Config;

namespace GalsaNia.Quatatia.Games.Zoo2
{
    /// <summary>
    /// This class configures the game's dependency injection mechanism (service locator),
    /// which is a simple implementation of the bootstrap mechanism.
    /// </summary>
    public class ServiceConfig
        : IServiceLocatorConfig
    {
        /// <summary>
        /// Raw configuration tree built by LoadConfig; it stays null until then, which HasValue and
        /// GetValue check for.
        /// </summary>
        private IGraphSerializer _configData;
        /// <summary>
        /// Typed view over this configuration, created as the last step of LoadConfig.
        /// </summary>
        private ConfigData _config;

        // access to the global config data - only the config implementation should access this (Factory,Service-Managers)
        internal ConfigData Config
        {
            // Null until LoadConfig has run.
            get { return _config; }
        }

        /// <summary>
        /// Does no setup; LoadConfig must be called before Config or the value lookups return
        /// anything.
        /// </summary>
        public ServiceConfig()
        {
        }

        public void LoadConfig(string data)
        {
            var serializerFactory = new XmlGraphSerializerFactory();
            _configData = serializerFactory.CreateSerializer("config", data);

            // These three nodes are appended after parsing, with the texts 3, 20 and 30, so they
            // are present even when data does not contain them.
            IGraphSerializer maxRetries = _configData.CreateChildNode("maxRetries");
            maxRetries.Text = "3";

            IGraphSerializer timeoutNode = _configData.CreateChildNode("timeout");
            timeoutNode.Text = "20";

            IGraphSerializer maxtimeoutNode = _configData.CreateChildNode("maxTimeout");
            maxtimeoutNode.Text = "30";

            // ConfigData receives this instance only after the extra nodes exist, so anything it
            // reads through this configuration already sees them.
            _config = new ConfigData(this);
        }

        /// <summary>
        /// Virtual, so a derived configuration can change the wiring. Each call maps a service type
        /// to the type that serves it; the RegisterAlias entries point one service type at another
        /// registration instead of naming an implementation.
        /// </summary>
        public virtual void ConfigureServiceLocator(ServiceManager locator)
        {
            // Application
            locator.RegisterSingleton<IInitializer, ApplicationInitializer>();
            locator.RegisterSingleton<IUpdater, ApplicationUpdater>();

            // WebServices
            locator.RegisterSingleton<IJsonConverter, JsonDotNetConverter>();
            
            // The web service group covers instance management, batching, templates and remote
            // access; TemplateService is registered under its own concrete type rather than an
            // interface.
            locator.RegisterSingleton<IInstanceManager, InstanceManager>();
            locator.RegisterSingleton<IBatchService, BatchService>();
            locator.RegisterSingleton<IBatchManager, BatchManager>();
            locator.RegisterSingleton<TemplateService, TemplateService>();
            locator.RegisterSingleton<ITemplateManager, TemplateManager>();
            locator.RegisterSingleton<IRemoteServices, RemoteServices>();
            // UtilService is the only entry in this method registered with RegisterPerRequest
            // instead of RegisterSingleton.
            locator.RegisterPerRequest<UtilService, UtilService>();

            // Messages
            locator.RegisterSingleton<IMessageBus, MessageBus>();

            // GameConstants Service
            locator.RegisterSingleton<IGameConstants, GameConstants>();

            // Resources (must be instanciated before park, because of manifest loaders)
            locator.RegisterSingleton<IResourceManager, ResourceManager>();
            // This manifest loader is resolved again in RegisterManifestLoaders, which gives it
            // the section loaders.
            locator.RegisterSingleton<IManifestLoader, ManifestLoader>();
            locator.RegisterSingleton<IGraphSerializerFactory, XmlGraphSerializerFactory>();

            // The texture, sound and prefab repositories are registered by concrete type, so
            // callers resolve them by class, not by interface.
            locator.RegisterSingleton<TextureRepository, TextureRepository>();
            locator.RegisterSingleton<SoundRepository, SoundRepository>();
            locator.RegisterSingleton<PrefabRepository, PrefabRepository>();

            // User 
            locator.RegisterSingleton<ILoginManager, LoginManager>();
            locator.RegisterSingleton<IUserManager, UserManager>();
            locator.RegisterSingleton<IUserLevelProvider, UserLevelProvider>();
            locator.RegisterSingleton<UserService, UserService>();

            // Park
            locator.RegisterSingleton<ParkService, ParkService>();

            // Modules
            // Payment
            locator.RegisterSingleton<IPaymentManager, PaymentManager>();
            // IBalanceProvider has no implementation of its own and is tied to the IPaymentManager
            // registration.
            locator.RegisterAlias<IBalanceProvider, IPaymentManager>();
            // Premium payments get their own manager, separate from the IPaymentManager that backs
            // IBalanceProvider.
            locator.RegisterSingleton<IPremiumPaymentManager, PremiumPaymentManager>();

            locator.RegisterSingleton<ISupportManager, SupportManager>();
            locator.RegisterSingleton<ISpecialOffersManager, SpecialOffersManager>();

            // Input
            locator.RegisterSingleton<IInputManager, InputManager>();
            locator.RegisterSingleton<IBackendNotificationManager, BackendNotificationManager>();

            locator.RegisterSingleton<NewsManager, NewsManager>();

            // Park
            locator.RegisterSingleton<ParkSimulator, ParkSimulator>();

            //Dialog
            locator.RegisterSingleton<IDialogueManager, DialogueManager>();

            //Statistic
            locator.RegisterSingleton<IStatistics, Statistics>();

            //Employee
            locator.RegisterSingleton<IEmployeeManager, EmployeeManager>();

            // FactoryManager is registered once, under IFactoryManager; the next two lines reuse
            // that registration for the initialization and definition-repository service types.
            locator.RegisterSingleton<IFactoryManager, FactoryManager>();
            locator.RegisterAlias<IInitializableFactoryManager, IFactoryManager>();
            locator.RegisterAlias<IGameObjectDefinitionRepositoryManager, IFactoryManager>();

            //Achievement
            locator.RegisterSingleton<IAchievementManager, AchievementManager>();
            // In this configuration the mobile platform service is GooglePlayGamesManager.
            locator.RegisterSingleton<IMobilePlatformManager, GooglePlayGamesManager>();

            // Friends
            locator.RegisterSingleton<FriendsService, FriendsService>();
            // FriendsService is registered by concrete type, next to the interface-based
            // IFriendsManager.
            locator.RegisterSingleton<IFriendsManager, FriendsManager>();
            locator.RegisterSingleton<IInstanceManager, InstanceManager>();

            // Sound
            locator.RegisterSingleton<ISoundManager, SoundManager>();
            locator.RegisterSingleton<IMusicManager, MusicManager>();

            // Settings
            locator.RegisterSingleton<ISettingsManager, SettingsManager>();

            //Tips
            locator.RegisterSingleton<ITipManager, TipManager>();

            // Animation
            locator.RegisterSingleton<AnimationRepository, AnimationRepository>();

            // Bugsense
            locator.RegisterSingleton<ErrorLogger, ErrorLogger>();
            // ErrorLogger and ErrorLoggerService are two separate registrations by concrete type.
            locator.RegisterSingleton<ErrorLoggerService, ErrorLoggerService>();

            // Items
            locator.RegisterSingleton<IProductManager, ProductManager>();

            // Extension
            locator.RegisterSingleton<IExtensionManager, ExtensionManager>();

            // Notification/Trigger
            locator.RegisterSingleton<ITriggerManager, TriggerManager>();

            // Convertibles
            locator.RegisterSingleton<IProductConverterManager, ProductConverterManager>();

            // Items
            locator.RegisterSingleton<IConsumablesManager, ConsumablesManager>();

            //Construction
            locator.RegisterSingleton<IConstructionManager, ConstructionManager>();

            locator.RegisterSingleton<IGameObjectPool, GameObjectPool>();

            locator.RegisterSingleton<IShopManager, ShopManager>();
            // ProductShopInfoHandler is registered by concrete type next to the shop manager.
            locator.RegisterSingleton<ProductShopInfoHandler, ProductShopInfoHandler>();

            locator.RegisterSingleton<IAnimationEntityDatabase, AnimationEntityDatabase>();

            locator.RegisterSingleton<ITaskManager, TaskManager>();

            locator.RegisterSingleton<IStageManager, StageManager>();

            //Fence rendering system
            locator.RegisterSingleton<FenceDefinitionsRepository, FenceDefinitionsRepository>();

            // Scatter object definitions are registered here and used below as the
            // "scatterobjects" manifest loader.
            locator.RegisterSingleton<ScatterObjectDefinitionsRepository, ScatterObjectDefinitionsRepository>();

            locator.RegisterSingleton<IPopularityManager, PopularityManager>();
            locator.RegisterSingleton<ITicketOfficeManager, TicketOfficeManager>();
            locator.RegisterSingleton<IVisitorManager, VisitorManager>();
            locator.RegisterSingleton<IHintsManager, HintsManager>();
            locator.RegisterSingleton<ILocalization, Localization>();

            // Visitor Service
            locator.RegisterSingleton<IVisitorDesireManager, VisitorDesireManager>();
            // The purchase types are written with their full namespace because no using directive
            // covers Visitors.Purchase.
            locator.RegisterSingleton<Quatatia.Modules.Visitors.Purchase.IVisitorPurchaseManager, Quatatia.Modules.Visitors.Purchase.VisitorPurchaseManager>();

            // Waste Service
            locator.RegisterSingleton<IWasteManager, WasteManager>();

            // Minigames
            locator.RegisterSingleton<IMinigameManager, MinigameManager>();

            // Totally Random Numbers
            locator.RegisterSingleton<TotallyRandomNumbers, TotallyRandomNumbers>();

            //Popup Preview Service
            locator.RegisterSingleton<IPopupPreviewManager, PopupPreviewManager>();

            // Breeding Service
            locator.RegisterSingleton<IBreedingManager, BreedingManager>();

            // Avatar Service
            locator.RegisterSingleton<IAvatarManager, AvatarManager>();

            // Unlock System
            locator.RegisterSingleton<IUnlockManager, UnlockManager>();

            //Reward system
            locator.RegisterSingleton<IRewardCalendarManager, RewardCalendarManager>();

            //Login reward service
            locator.RegisterSingleton<ILoginRewardManager, LoginRewardManager>();

            //Booster system
            locator.RegisterSingleton<IBoosterManager, BoosterManager>();

            // MessageQueue
            locator.RegisterSingleton<ISystemlog, Systemlog>();

            // Rating
            locator.RegisterSingleton<IRatingManager, RatingManager>();

            // Crafting
            locator.RegisterSingleton<ICraftingManager, CraftingManager>();

            // Zoo Level
            locator.RegisterSingleton<IZooLevelManager, ZooLevelManager>();

            //UI
            locator.RegisterSingleton<IUIManager, UIManager>();

            // Push Notification
            locator.RegisterSingleton<IPushNotificationsManager, PushNotificationsManager>();

            // Event system
            locator.RegisterSingleton<IEventManager, EventManager>();

            // Ad Provider
            locator.RegisterSingleton<IAdsManager, AdManager>();
        }

        // the yaml files that should be processed on end of a scene
        // the anwser always has to be an IGraphLoader
        public void RegisterManifestLoaders(ServiceManager locator)
        {
            // Register all available Manifest-Loaders ..
            // ... some loaders are placed within the the services, e.g. GridFactory
            // ... other are standalone loaders used to handle special cases or simple manifests/loadings
            IManifestLoader manifestLoader = locator.GetService<IManifestLoader>();
            // Each key names a manifest section and the service that loads it. The resources and
            // avatars entries go through an explicit IGraphLoader cast, which throws
            // InvalidCastException if the resolved service does not implement that interface.
            manifestLoader.AddLoader("resources", (IGraphLoader)locator.GetService<IResourceManager>()); // Simple loader for different resources (like textures, sounds, etc.)
            // Reads the main instance's ParkManager at call time, so IInstanceManager.Main must
            // already be set when this runs.
            manifestLoader.AddLoader("gameobjects", (IGraphLoader)locator.GetService<IInstanceManager>().Main.ParkManager); // This is the standalone loader for the initial gameobjects
            manifestLoader.AddLoader("animations",
                                     locator.GetService<AnimationRepository>());
            manifestLoader.AddLoader("fenceparts",
                                     locator.GetService<FenceDefinitionsRepository>());
            manifestLoader.AddLoader("scatterobjects",
                                     locator.GetService<ScatterObjectDefinitionsRepository>());
            // Avatars load through IAvatarManager, cast in the same way as the resources loader.
            manifestLoader.AddLoader("avatars", (IGraphLoader)locator.GetService<IAvatarManager>());
        }

        /// <summary>
        /// overwritten to reroute to settings (we dont use the deprecated servicelocatorsettings)
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool HasValue(string p)
        {
            // Returns false both before LoadConfig and when no child node named p exists.
            return _configData != null && _configData.GetChildNode(p) != null;
        }

        /// <summary>
        /// overwritten to reroute to settings (we dont use the deprecated servicelocatorsettings)
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public string GetValue(string p)
        {
            // Returns null before LoadConfig or when the node is missing, and otherwise the node's
            // text; on a hit the node is looked up twice.
            return _configData == null ? null : ((_configData.GetChildNode(p) == null) ? null : _configData.GetChildNode(p).Text);
        }
    }
}
