/*
 * Loads a user's park from the park web service and parses game-object definitions from a
 * serialized graph. Load(Action) stores a callback and, on the first load, requests the complete
 * park; in this base class HandleCompletePark then stores the park data and hands it to the
 * extension manager. OnCompleteParkHandled invokes the stored callback once and marks the manager
 * initialized, and later loads skip the request and complete at once. On the graph side, each
 * gameobject node becomes a GameObjectDefinition that is handed to the factory manager service.
 * ParkObjectDataProvider adds typed access to a park object's template and data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Games.Zoo2;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Vectrics;
using Random = UnityEngine.Random;

namespace GalsaNia.Quatatia.Park
{
    public abstract class BaseParkManager : IGraphLoader, IParkManager
    {
        readonly protected IEntityManager _entityManager;
        IFactoryManager _factoryManager;
        protected ParkService _parkService;
        protected IUserManager _userManager;
        protected IMessageBus _bus;
        protected Action _currentInitializeCallback;
        private VOPark _parkData;
        private GetCompleteParkOfUserResponse _parkResponse;
        private bool _isInitialized;

        /// <summary>
        /// Public, static and mutable; Levels reads it on every call, so changing it affects every
        /// manager.
        /// </summary>
        public static string MAIN_MAP_NAME = "Village";

        protected BaseParkManager(IMessageBus messageBus, ParkService parkService, IEntityManager entityManager, IUserManager userManager)
        {
            _bus = messageBus;
            _parkService = parkService;
            _entityManager = entityManager;
            _userManager = userManager;
        }

        /// <summary>
        /// Resolved lazily from the ServiceLocator on first access, then cached.
        /// </summary>
        protected IFactoryManager FactoryManager
        {
            get
            {
                if (_factoryManager == null)
                {
                    _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
                }
                return _factoryManager;
            }
        }

        public IEntityManager EntityManager
        {
            get { return _entityManager; }
        }

        public VOPark ParkData
        {
            get { return _parkData; }
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        /// <summary>
        /// RefreshPark sends this id with the request, so an override changes whose park is
        /// fetched.
        /// </summary>
        protected virtual string UserId { get { return _userManager.User.Id; }}

        public virtual IEnumerable<LevelInfo> Levels {get
        {
            return new[] { new LevelInfo { Name = MAIN_MAP_NAME } };
        }}

        public virtual void DeInitialize()
        {
            // ToList copies the entity sequence first, so RemoveEntities gets a fixed list rather
            // than the live sequence. Clearing _isInitialized last makes the next Load request the
            // park again.
            _entityManager.RemoveEntities(_entityManager.GetEntities().ToList());
            _currentInitializeCallback = null;
            _parkData = null;
            _parkResponse = null;

            _isInitialized = false;
        }

        public void Load(Action callback)
        {
            // A new Load replaces any callback still pending from an earlier call that has not
            // completed.
            _currentInitializeCallback = callback;

            if (!IsInitialized)
                RefreshPark();
            else
            {
                // When already initialized, no request is made and the callback runs synchronously
                // through OnCompleteParkHandled.
                LoadLevels();

                OnCompleteParkHandled();
            }
        }

        private void LoadLevels()
        {
        }

        protected virtual void RefreshPark()
        {
            _parkResponse = null;
            // The call is asynchronous; _parkResponse is cleared first, so it holds nothing until
            // this request's response arrives.
            _parkService.getCompleteParkOfUser.Call(getCompleteParkOfUser_OnComplete, null, UserId);
        }
        

        void getCompleteParkOfUser_OnComplete(GetCompleteParkOfUserResponse parkResponse)
        {
            _parkResponse = parkResponse;
            // A null response is ignored: the stored callback stays pending and IsInitialized
            // stays false.
            if (_parkResponse != null)
            {
                // The base HandleCompletePark never invokes the callback it receives, so on this
                // path OnCompleteParkHandled runs only if an override calls it.
                // ParkReceivedMessage is published after HandleCompletePark returns.
                HandleCompletePark(parkResponse, OnCompleteParkHandled);
                _bus.Publish(new ParkReceivedMessage(this, parkResponse.park));
            }
        }

        protected virtual void OnCompleteParkHandled()
        {
            if (_currentInitializeCallback != null)
            {
                // The callback is cleared after it runs, so it fires at most once per Load.
                // _isInitialized becomes true only afterwards, so the callback itself still sees
                // IsInitialized as false.
                _currentInitializeCallback();
                _currentInitializeCallback = null;
            }

            _isInitialized = true;
        }

        protected virtual void HandleCompletePark(GetCompleteParkOfUserResponse response, Action callback)
        {
            _parkData = response.park;

            // Passes the park data to the extension manager as soon as it is stored.
            ServiceLocator.Instance.GetService<IExtensionManager>().SetPark(_parkData);

            LoadLevels();
        }

        public void Load(IGraphSerializer element)
        {
            // Implements IGraphLoader: each child node named gameobject becomes one definition.
            foreach (var node in element.GetChildNodes("gameobject"))
                LoadElement(node);
        }

        private void LoadElement(IGraphSerializer element)
        {
            // A missing id or type attribute falls back to the empty string rather than failing.
            string id = element.GetAttribute("id", string.Empty);
            string type = element.GetAttribute("type", string.Empty);

            GameObjectDefinition definition = new GameObjectDefinition()
            {
                type = type,
            };

            definition.occupation = LoadCellSet(element.GetChildNode("occupation"));
            definition.Components = new List<GameObjectComponentRef>();
            foreach (var child in element.GetChildNodes("component"))
            {
                var componentRef = LoadComponentRef(child);
                // Null component refs are skipped. The list is always created, so Components is
                // empty, not null, when there are no component nodes.
                if (componentRef != null)
                    definition.Components.Add(componentRef);
            }
            definition.WalkableCells = LoadCellSet(element.GetChildNode("walkableCells"));
            // Unlike most other attributes, a missing actionSpotType stays null.
            definition.ActionSpotType = element.GetAttribute("actionSpotType", null);
            definition.Barricades = LoadBarricades(element.GetChildNode("barricades"));
            // Resolved from the ServiceLocator for every element, not cached the way
            // FactoryManager is.
            ServiceLocator.Instance.GetService<IInitializableFactoryManager>().ConditionallyAddGameObjectDefinition(type, id, definition);
        }

        private List<LineSegment2D> LoadBarricades(IGraphSerializer graphSerializer)
        {
            // With no barricades node, Barricades is null. A node with no barricade children gives
            // an empty list instead.
            if (graphSerializer == null)
                return null;
            var barricades = new List<LineSegment2D>();
            foreach (var barricade in graphSerializer.GetChildNodes("barricade"))
            {
                // Coordinates are parsed with the invariant culture, so "2.5" reads as 2.5 on any
                // locale. A missing attribute parses the empty string and throws FormatException.
                var startx = float.Parse(barricade.GetAttribute("startx", string.Empty), CultureInfo.InvariantCulture);
                var starty = float.Parse(barricade.GetAttribute("starty", string.Empty), CultureInfo.InvariantCulture);
                var endx = float.Parse(barricade.GetAttribute("endx", string.Empty), CultureInfo.InvariantCulture);
                var endy = float.Parse(barricade.GetAttribute("endy", string.Empty), CultureInfo.InvariantCulture);
                var vStart = new Vector2D(startx, starty);
                var vEnd = new Vector2D(endx, endy);
                barricades.Add(new LineSegment2D(vStart, vEnd));
            }
            return barricades;
        }

        private static CellSet LoadCellSet(IGraphSerializer cellSetNode)
        {
            CellSet result = null;
            // A missing node gives null; a node with no rect or cell children gives an empty
            // CellSet.
            if (cellSetNode != null)
            {
                result = new CellSet();
                foreach (var rectXml in cellSetNode.GetChildNodes("rect"))
                {
                    // These int.Parse calls use the current culture and throw FormatException when
                    // an attribute is missing, because the default is the empty string.
                    int x = int.Parse(rectXml.GetAttribute("x", string.Empty));
                    int y = int.Parse(rectXml.GetAttribute("y", string.Empty));
                    int width = int.Parse(rectXml.GetAttribute("width", string.Empty));
                    int height = int.Parse(rectXml.GetAttribute("height", string.Empty));
                    result.Add(x, y, width, height);
                }

                foreach (var cellXml in cellSetNode.GetChildNodes("cell"))
                {
                    int x = int.Parse(cellXml.GetAttribute("x", string.Empty));
                    int y = int.Parse(cellXml.GetAttribute("y", string.Empty));
                    // A single cell is added as a 1 by 1 rect: a cell node with x 3 and y 4 adds
                    // the same as a rect with x 3, y 4, width 1 and height 1.
                    result.Add(x, y, 1, 1);
                }
            }
            return result;
        }

        private GameObjectComponentRef LoadComponentRef(IGraphSerializer componentRefNode)
        {
            GameObjectComponentRef gocref = new GameObjectComponentRef();
            gocref.id = componentRefNode.GetAttribute("id", string.Empty);

            //default initial state is: under_construction
            if (gocref.id == "constructionsite")
                gocref.state = componentRefNode.GetAttribute("state", "under_construction");
            else
                gocref.state = componentRefNode.GetAttribute("state", null);

            // From here on, missing attributes default to the empty string, except
            // animationBundleId, which stays null.
            gocref.visualstate = componentRefNode.GetAttribute("visualstate", string.Empty);
            gocref.type = componentRefNode.GetAttribute("type", string.Empty);
            gocref.skin = componentRefNode.GetAttribute("skin", string.Empty);
            gocref.skin_shadow = componentRefNode.GetAttribute("skin_shadow", string.Empty);
            gocref.resourcePack = componentRefNode.GetAttribute("resourcepack", string.Empty);
            gocref.animationcompletestate = componentRefNode.GetAttribute("animationcompletestate", string.Empty);
            gocref.animation = componentRefNode.GetAttribute("animation", string.Empty);
            gocref.effect = componentRefNode.GetAttribute("effect", string.Empty);
            // An absent interruptable attribute means true. A present value goes through
            // bool.Parse, which accepts true or false in any letter case and throws
            // FormatException on anything else.
            gocref.interruptable = !componentRefNode.HasAttribute("interruptable") || bool.Parse(componentRefNode.GetAttribute("interruptable", string.Empty));
            gocref.animationBundleId = componentRefNode.GetAttribute("animationBundleId", null);
            return gocref;
        }
    }
    
    /// <summary>
    /// Keeps typed references to the same template and data it passes to the base constructor and
    /// exposes them through Template and Data without casts. The constructor is protected, so only
    /// subclasses create it.
    /// </summary>
    public class ParkObjectDataProvider<TTemplate, TData> : ParkObjectDataProvider where TTemplate : VOParkObjectTemplate where TData : VOParkObject
    {
        protected TTemplate template;
        protected TData data;

        protected ParkObjectDataProvider(GameEntity owner, TTemplate template, TData data, GameEntityType type, WebServices.Batches.IBatchManager batchManager)
            : base (owner, template, data, type, batchManager)
        {
            this.template = template;
            this.data = data;
        }

        public TTemplate Template { get { return template; } }

        public TData Data { get { return data; } }
    }
}
