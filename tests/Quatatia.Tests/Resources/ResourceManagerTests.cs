/*
 * Drives the resource manager with a loader that only marks a definition Loading and records it
 * until the test calls Finish, and with handlers that record what they receive. The manifest lists
 * one preloaded resource, park, and one loaded on request, icon, both through the disk loader.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Scripts.Services;
using Xunit;

namespace Quatatia.Tests.Resources
{
    public class ResourceManagerTests
    {
        private const string Manifest =
            "<resources>" +
            "<resource name=\"park\" type=\"manifest\" loader=\"disk\" location=\"data/park\" preload=\"true\"/>" +
            "<resource name=\"icon\" type=\"texture\" loader=\"disk\" location=\"icons/icon\"/>" +
            "</resources>";

        // loads when told to, as a download does
        private class HeldLoader : IResourceLoader
        {
            public readonly List<ResourceDefinition> Requested = new List<ResourceDefinition>();

            /// <summary>
            /// True while any recorded definition is still Loading; Finish is what clears it for
            /// each one.
            /// </summary>
            public bool Loading { get { return Requested.Exists(d => d.state == ResourceState.Loading); } }

            public float Progress { get { return 0f; } }

            public void LoadResource(ResourceDefinition def)
            {
                def.state = ResourceState.Loading;
                Requested.Add(def);
            }

            public void Finish(ResourceDefinition def, object data)
            {
                // The handler's enumerator is run to its end here, synchronously, before the state
                // turns Loaded, so the manager sees the data handled when it sees the resource
                // done.
                IEnumerator handling = def.typeHandler.Handle(def, data);
                while (handling.MoveNext())
                {
                }
                def.state = ResourceState.Loaded;
            }
        }

        private class RecordingHandler : IResourceTypeHandler
        {
            public readonly List<string> Handled = new List<string>();

            public IEnumerator Handle(ResourceDefinition def, object data)
            {
                Handled.Add(def.name + ":" + data);
                // Because this is an iterator, its body runs only when the enumerator is first
                // advanced, so nothing is recorded until Finish drives it.
                yield return null;
            }
        }

        private readonly MessageBus _bus = new MessageBus();
        private readonly ResourceManager _manager;
        private readonly HeldLoader _loader = new HeldLoader();
        private readonly RecordingHandler _manifests = new RecordingHandler();
        private readonly RecordingHandler _textures = new RecordingHandler();

        public ResourceManagerTests()
        {
            _manager = new ResourceManager(_bus);
            _manager.AddResourceLoader("disk", _loader);
            _manager.AddResourceTypeHandler("manifest", _manifests);
            _manager.AddResourceTypeHandler("texture", _textures);
        }

        private void LoadManifest(string xml)
        {
            _manager.Load(new XmlGraphSerializerFactory().CreateSerializer("resources", xml));
        }

        [Fact]
        public void PreloadsThroughTheNamedLoaderAndTheHandlerOfTheType()
        {
            LoadManifest(Manifest);

            // Only the preloaded resource is requested when the manifest loads; icon waits for a
            // request.
            ResourceDefinition park = Assert.Single(_loader.Requested);
            Assert.Equal("data/park", park.location);
            // Preload is not done while park is still Loading.
            Assert.False(_manager.IsPreloadDone);

            _loader.Finish(park, "xml");

            Assert.Equal(new[] { "park:xml" }, _manifests.Handled);
            Assert.Empty(_textures.Handled);
            Assert.True(_manager.IsPreloadDone);
        }

        [Fact]
        public void LoadsAListedResourceOnRequestAndOnlyOnceAtATime()
        {
            LoadManifest(Manifest);

            // A name the manifest lacks gives false and reaches no loader.
            Assert.False(_manager.LoadResource("unlisted"));
            Assert.True(_manager.LoadResource("icon"));
            Assert.True(_manager.LoadResource("icon"));

            // The second icon request still returns true, but the loader saw icon once, as icon
            // was already Loading.
            Assert.Equal(new[] { "park", "icon" }, _loader.Requested.ConvertAll(d => d.name));
        }

        [Fact]
        public void AResourceWithoutItsLoaderFailsWithAMessage()
        {
            var failed = new List<string>();
            _bus.Subscribe<LoadResourceFailedMessage>(m => failed.Add(m.ResourceDef.name));

            // No loader is registered as cdn, so the failure message comes during the load and the
            // preload counts as done with nothing loaded.
            LoadManifest("<resources><resource name=\"far\" type=\"texture\" loader=\"cdn\" location=\"x\" preload=\"true\"/></resources>");

            Assert.Equal(new[] { "far" }, failed);
            Assert.True(_manager.IsPreloadDone);
        }

        [Fact]
        public void AFailureALoaderReportsEndsThePreload()
        {
            LoadManifest(Manifest);

            // A failure published on the bus marks the definition Failed, and that ends the
            // preload as a finished load would.
            _bus.Publish(new LoadResourceFailedMessage(_loader, _loader.Requested[0]));

            Assert.Equal(ResourceState.Failed, _loader.Requested[0].state);
            Assert.True(_manager.IsPreloadDone);
        }
    }
}
