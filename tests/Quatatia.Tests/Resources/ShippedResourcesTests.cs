/*
 * Checks the text assets shipped under Unity's Resources. The manifest test wires a manifest
 * loader to a resource manager both ways and records each element reader. The config test parses
 * the values the game reads.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Resource;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Resources
{
    public class ShippedResourcesTests
    {
        /// <summary>
        /// Logs its name into a shared list each time its element is read, so the test sees which
        /// readers ran and in what order.
        /// </summary>
        private class RecordingGraphLoader : IGraphLoader
        {
            private readonly string _name;
            private readonly List<string> _log;

            public RecordingGraphLoader(string name, List<string> log)
            {
                _name = name;
                _log = log;
            }

            public void Load(IGraphSerializer element)
            {
                _log.Add(_name);
            }
        }

        [Fact]
        public void ManifestAllPreloadsTheParkManifestThroughTheRegisteredLoaders()
        {
            var manager = new ResourceManager(new MessageBus());
            var manifestLoader = new ManifestLoader(new XmlGraphSerializerFactory());
            var read = new List<string>();
            // The resources element goes to the manager, which then requests the listed resources.
            manifestLoader.AddLoader("resources", manager);
            foreach (string element in new[] { "gameobjects", "animations", "fenceparts", "scatterobjects", "avatars", "assetBundles" })
            {
                manifestLoader.AddLoader(element, new RecordingGraphLoader(element, read));
            }
            manager.AddResourceLoader("resources", new GameObject("loaders").AddComponent<ResourcesResourceLoader>());
            // Resources of type manifest are handed back to the manifest loader, so a manifest the
            // first one preloads is read through the same readers.
            manager.AddResourceTypeHandler("manifest", manifestLoader);

            manifestLoader.LoadManifest(UnityEngine.Resources.Load<TextAsset>("manifest_all").text);

            Assert.Equal(new[] { "gameobjects", "animations", "fenceparts", "scatterobjects", "avatars", "assetBundles" }, read);
            // Asserted with no frames run, so the preload finished inside the LoadManifest call.
            Assert.True(manager.IsPreloadDone);
        }

        [Fact]
        public void ConfigHoldsWhatConfigDataReadsAndPointsAtTheGameServerStandIn()
        {
            IGraphSerializer config = new XmlGraphSerializerFactory()
                .CreateSerializer("config", UnityEngine.Resources.Load<TextAsset>("config").text);

            foreach (string number in new[] { "maxRetries", "timeout", "maxTimeout" })
            {
                // No assert needed: a missing node fails at .Text and malformed text makes
                // int.Parse throw, either of which fails the test.
                int.Parse(config.GetChildNode(number).Text);
            }
            foreach (string flag in new[] { "debugsession", "extended", "showlogin", "getServerLogins", "testerversion" })
            {
                bool.Parse(config.GetChildNode("debug/" + flag).Text);
            }
            Assert.Equal("http://127.0.0.1:5080/", config.GetChildNode("remote/endpoint").Text);
            Assert.NotNull(config.GetChildNode("remote/credentials"));
            // StartsWith, because the CDN base URL may add a path after the server address.
            Assert.StartsWith("http://127.0.0.1:5080/", config.GetChildNode("cdn/baseurl").Text);
        }
    }
}
