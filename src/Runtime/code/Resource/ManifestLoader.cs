/*
 * Parses manifest data through a serializer that the factory creates under the name "manifest",
 * then passes it to a collection of loaders registered per element name. As a resource handler it
 * accepts raw manifest content and loads it in one step.
 */
using System.Collections;
using System.Text;
using GalsaNia.Core.Resources;
using UnityEngine;

namespace GalsaNia.Quatatia.Resource
{
    public class ManifestLoader : IManifestLoader, IResourceTypeHandler
    {
		public readonly IGraphSerializerFactory GraphSerializerFactory;
		public readonly LoaderCollection ManifestLoaders;

		public ManifestLoader(IGraphSerializerFactory factory)
		{
			GraphSerializerFactory = factory;
			ManifestLoaders = new LoaderCollection();
		}

		public void LoadManifest(string data)
		{
			ManifestLoaders.Load(GraphSerializerFactory.CreateSerializer("manifest", data));
		}

		public void AddLoader(string elementName, IGraphLoader loader)
		{
			ManifestLoaders.AddLoader(elementName, loader);
		}

        public IEnumerator Handle(ResourceDefinition def, object data)
        {
            UTF8Encoding enc = new UTF8Encoding(false);
            // Accepts a string as is or a TextAsset's text, and otherwise casts to a byte array
            // decoded as UTF-8; any other type throws InvalidCastException.
            string xml = (data as string) ?? ((data is TextAsset) ? ((TextAsset)data).text : enc.GetString((byte[])data));
			LoadManifest(xml);
			// Loading finishes before this yield, so the coroutine completes after one step.
			yield return null;
        }
    }
}
