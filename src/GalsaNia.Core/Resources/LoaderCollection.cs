/*
 * Passes each direct child of a manifest node to the loader registered under its element name. It
 * logs a warning for names that have no loader.
 */
using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Hands each child element of a manifest to the loader registered for the element's name.
    /// </summary>
    public class LoaderCollection
    {
        private readonly Dictionary<string, IGraphLoader> _loaders = new Dictionary<string, IGraphLoader>();

        public void AddLoader(string elementName, IGraphLoader loader)
        {
            // Registering a name again replaces the earlier loader.
            _loaders[elementName] = loader;
        }

        public void Load(IGraphSerializer manifest)
        {
            // Only direct children are visited here, in the order GetChildNodes returns them.
            foreach (IGraphSerializer element in manifest.GetChildNodes())
            {
                IGraphLoader loader;
                if (_loaders.TryGetValue(element.Name, out loader))
                {
                    loader.Load(element);
                }
                else
                {
                    UnityEngine.Debug.LogWarning("Manifest: no loader for element '" + element.Name + "'");
                }
            }
        }
    }
}
