using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// A node of a data graph (a config or a manifest): named children, attributes and a text.
    /// </summary>
    public interface IGraphSerializer
    {
        string Name { get; }

        string Text { get; set; }

        /// <summary>
        /// The first child of this name, or the node a slash separated path of names leads to; null if there is none.
        /// </summary>
        IGraphSerializer GetChildNode(string path);

        IEnumerable<IGraphSerializer> GetChildNodes();

        IEnumerable<IGraphSerializer> GetChildNodes(string path);

        IGraphSerializer CreateChildNode(string name);

        bool HasAttribute(string name);

        string GetAttribute(string name, string defaultValue);
    }
}
