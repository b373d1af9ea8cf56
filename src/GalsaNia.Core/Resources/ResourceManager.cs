/*
 * Keeps the resource definitions read from manifest nodes and starts each load by looking up a
 * loader by the definition's loader name and a handler by its type, both registered beforehand.
 * Load records each "resource" child once by name and then starts the preload ones that are
 * Pending or Failed. LoadResource starts any known definition that is not in progress. A missing
 * loader or handler, or an exception from the loader, marks the definition Failed and publishes
 * LoadResourceFailedMessage. The manager also subscribes to that message, so any such message on
 * the bus marks its definition Failed.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Scripts.Services;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Knows the resources the manifests list (their "resources" element), loads them through the loader
    /// their definition names and hands the data to the handler of their type. Resources marked preload are
    /// loaded as soon as their manifest is read; IsPreloadDone tells when all of them are through.
    /// </summary>
    public class ResourceManager : IResourceManager, IGraphLoader
    {
        private readonly IMessageBus _messageBus;
        /// <summary>
        /// Registering a name or type again replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, IResourceLoader> _loaders = new Dictionary<string, IResourceLoader>();
        private readonly Dictionary<string, IResourceTypeHandler> _typeHandlers = new Dictionary<string, IResourceTypeHandler>();
        /// <summary>
        /// The first node seen for a name wins; later nodes with that name reuse the stored
        /// definition unchanged.
        /// </summary>
        private readonly Dictionary<string, ResourceDefinition> _definitions = new Dictionary<string, ResourceDefinition>();
        /// <summary>
        /// Preload definitions from every Load call, each held once. IsPreloadDone checks only
        /// these.
        /// </summary>
        private readonly List<ResourceDefinition> _preload = new List<ResourceDefinition>();

        public ResourceManager(IMessageBus messageBus)
        {
            _messageBus = messageBus;
            _messageBus.Subscribe<LoadResourceFailedMessage>(OnLoadResourceFailed);
        }

        /// <summary>
        /// True for an empty preload list, and false as soon as one definition is Pending, Loading,
        /// or Handling while its loader still reports Loading.
        /// </summary>
        public bool IsPreloadDone
        {
            get
            {
                foreach (ResourceDefinition def in _preload)
                {
                    if (!IsDone(def))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void AddResourceLoader(string name, IResourceLoader loader)
        {
            _loaders[name] = loader;
        }

        public void AddResourceTypeHandler(string type, IResourceTypeHandler handler)
        {
            _typeHandlers[type] = handler;
        }

        /// <summary>
        /// Returns true for any known name, even when the load was already running or fails at
        /// once. A Loaded or Failed resource is started again.
        /// </summary>
        public bool LoadResource(string name)
        {
            ResourceDefinition def;
            // The null check comes first because Dictionary.TryGetValue throws on a null key.
            if (name == null || !_definitions.TryGetValue(name, out def))
            {
                return false;
            }
            if (!IsInProgress(def))
            {
                StartLoading(def);
            }
            return true;
        }

        public void Load(IGraphSerializer element)
        {
            var preload = new List<ResourceDefinition>();
            foreach (IGraphSerializer node in element.GetChildNodes("resource"))
            {
                string name = node.GetAttribute("name", string.Empty);
                ResourceDefinition def;
                // A repeated name keeps its first attributes, and its stored preload flag decides
                // whether it joins the preload list here.
                if (!_definitions.TryGetValue(name, out def))
                {
                    // Location falls back to the name, base to null, and each flag to false.
                    def = new ResourceDefinition
                    {
                        name = name,
                        type = node.GetAttribute("type", string.Empty),
                        loader = node.GetAttribute("loader", string.Empty),
                        location = node.GetAttribute("location", name),
                        @base = node.GetAttribute("base", null),
                        preload = ReadBool(node, "preload"),
                        isAssetBundle = ReadBool(node, "assetbundle"),
                        lowMem = ReadBool(node, "lowmem")
                    };
                    _definitions.Add(name, def);
                }
                if (def.preload)
                {
                    preload.Add(def);
                }
            }

            // all definitions of the element are known before the first preload starts (a preloaded manifest may name them)
            foreach (ResourceDefinition def in preload)
            {
                if (!_preload.Contains(def))
                {
                    _preload.Add(def);
                }
                // Only Pending or Failed definitions start, so one already loading, handled or
                // loaded by an earlier Load is not restarted.
                if (def.state == ResourceState.Pending || def.state == ResourceState.Failed)
                {
                    StartLoading(def);
                }
            }
        }

        private void StartLoading(ResourceDefinition def)
        {
            IResourceLoader loader;
            IResourceTypeHandler handler;
            // Loader and handler are both checked before any state changes, so a definition
            // lacking either goes straight to Failed.
            if (!_loaders.TryGetValue(def.loader, out loader))
            {
                UnityEngine.Debug.LogError("Resource '" + def.name + "': no resource loader '" + def.loader + "'");
                Fail(def);
                return;
            }
            if (!_typeHandlers.TryGetValue(def.type, out handler))
            {
                UnityEngine.Debug.LogError("Resource '" + def.name + "': no handler for resource type '" + def.type + "'");
                Fail(def);
                return;
            }
            def.resourceLoader = loader;
            def.typeHandler = handler;
            // Marking it Pending before the call means a retried Failed definition no longer
            // counts as done for IsPreloadDone.
            def.state = ResourceState.Pending;
            try
            {
                loader.LoadResource(def);
            }
            catch (Exception e)
            {
                // An exception thrown by the loader during the call takes the same failure path as
                // a missing loader.
                UnityEngine.Debug.LogException(e);
                Fail(def);
            }
        }

        private void Fail(ResourceDefinition def)
        {
            def.state = ResourceState.Failed;
            _messageBus.Publish(new LoadResourceFailedMessage(this, def));
        }

        private void OnLoadResourceFailed(LoadResourceFailedMessage message)
        {
            message.ResourceDef.state = ResourceState.Failed;
        }

        private static bool IsInProgress(ResourceDefinition def)
        {
            // Pending is not in progress, so LoadResource starts a Pending definition again.
            // Handling counts only while the loader reports Loading.
            return def.state == ResourceState.Loading
                || (def.state == ResourceState.Handling && def.resourceLoader != null && def.resourceLoader.Loading);
        }

        private static bool IsDone(ResourceDefinition def)
        {
            // Handling with no loader, or with a loader no longer loading, counts as done.
            return def.state == ResourceState.Loaded || def.state == ResourceState.Unloaded || def.state == ResourceState.Failed
                || (def.state == ResourceState.Handling && !IsInProgress(def));
        }

        private static bool ReadBool(IGraphSerializer node, string attribute)
        {
            bool value;
            // A missing attribute reads "false". Text that bool.TryParse rejects, such as "yes" or
            // "1", also gives false.
            return bool.TryParse(node.GetAttribute(attribute, "false"), out value) && value;
        }
    }
}
