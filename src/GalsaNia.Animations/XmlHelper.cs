using System.Linq;
using System.Xml;

namespace GalsaNia.Animations
{
    /// <summary>
    /// A node of an animation description (.xml): its child elements by name and its attributes.
    /// </summary>
    public class XmlHelper
    {
        private XmlNode _node;

        public XmlHelper()
        {
        }

        private XmlHelper(XmlNode node)
        {
            _node = node;
        }

        /// <summary>Reads a document; this helper then stands for its root element.</summary>
        public void FromString(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            _node = document.DocumentElement;
        }

        /// <summary>The child elements of this name (the root itself too when it bears the name and holds no such child).</summary>
        public XmlHelper[] GetChildNodes(string name)
        {
            if (_node == null)
            {
                return new XmlHelper[0];
            }
            var children = _node.ChildNodes.OfType<XmlElement>().Where(e => e.Name == name).Select(e => new XmlHelper(e)).ToArray();
            if (children.Length == 0 && _node.Name == name && _node.ParentNode is XmlDocument)
            {
                return new[] { this };
            }
            return children;
        }

        public string GetAttribute(string name, string defaultValue)
        {
            var element = _node as XmlElement;
            if (element == null || !element.HasAttribute(name))
            {
                return defaultValue;
            }
            return element.GetAttribute(name);
        }
    }
}
