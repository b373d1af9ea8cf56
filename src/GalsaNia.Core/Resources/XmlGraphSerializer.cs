/*
 * Wraps one XmlElement as a graph node: name, text and attributes come straight from the element,
 * and child lookups see only element children. Paths are slash-separated names where each step
 * takes the first child of that name. GetChildNodes with a path resolves all but the last step
 * that way, then returns every child matching the last step. Results are new wrappers over the
 * same live elements, so edits show in the owning document.
 */
using System.Collections.Generic;
using System.Xml;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// An element of an XML document seen as a graph node.
    /// </summary>
    public class XmlGraphSerializer : IGraphSerializer
    {
        private readonly XmlElement _element;

        public XmlGraphSerializer(XmlElement element)
        {
            _element = element;
        }

        public string Name
        {
            get { return _element.Name; }
        }

        public string Text
        {
            get { return _element.InnerText; }
            set { _element.InnerText = value; }
        }

        /// <summary>
        /// Empty segments are skipped, so "/a" and "" mean "a" and the node itself. For example,
        /// "a/b" on &lt;r&gt;&lt;a/&gt;&lt;a&gt;&lt;b/&gt;&lt;/a&gt;&lt;/r&gt; looks only in the
        /// first &lt;a&gt; and returns null.
        /// </summary>
        public IGraphSerializer GetChildNode(string path)
        {
            XmlElement current = _element;
            foreach (string name in path.Split('/'))
            {
                if (name.Length == 0)
                {
                    continue;
                }
                current = FirstChild(current, name);
                if (current == null)
                {
                    return null;
                }
            }
            return new XmlGraphSerializer(current);
        }

        public IEnumerable<IGraphSerializer> GetChildNodes()
        {
            return Children(_element, null);
        }

        public IEnumerable<IGraphSerializer> GetChildNodes(string path)
        {
            // For "a/b" the parent is resolved from "a" and its children named "b" are returned. A
            // missing parent gives an empty array, not null.
            int slash = path.LastIndexOf('/');
            if (slash < 0)
            {
                return Children(_element, path);
            }
            var parent = (XmlGraphSerializer)GetChildNode(path.Substring(0, slash));
            return parent == null ? new IGraphSerializer[0] : Children(parent._element, path.Substring(slash + 1));
        }

        public IGraphSerializer CreateChildNode(string name)
        {
            XmlElement child = _element.OwnerDocument.CreateElement(name);
            _element.AppendChild(child);
            return new XmlGraphSerializer(child);
        }

        public bool HasAttribute(string name)
        {
            return _element.HasAttribute(name);
        }

        public string GetAttribute(string name, string defaultValue)
        {
            // XmlElement.GetAttribute gives "" for a missing attribute, so HasAttribute decides
            // when the default applies. An attribute that is present but empty still returns "".
            return _element.HasAttribute(name) ? _element.GetAttribute(name) : defaultValue;
        }

        private static XmlElement FirstChild(XmlElement parent, string name)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                var element = node as XmlElement;
                if (element != null && element.Name == name)
                {
                    return element;
                }
            }
            return null;
        }

        private static List<IGraphSerializer> Children(XmlElement parent, string name)
        {
            var children = new List<IGraphSerializer>();
            foreach (XmlNode node in parent.ChildNodes)
            {
                var element = node as XmlElement;
                // A null name matches every element child.
                if (element != null && (name == null || element.Name == name))
                {
                    children.Add(new XmlGraphSerializer(element));
                }
            }
            return children;
        }
    }
}
