/*
 * Blank data, even a lone byte order mark, gives a new document holding an empty root of the given
 * name. Otherwise the parsed root is wrapped, whatever its name.
 */
using System.Xml;

namespace GalsaNia.Core.Resources
{
    public class XmlGraphSerializerFactory : IGraphSerializerFactory
    {
        public IGraphSerializer CreateSerializer(string name, string data)
        {
            var document = new XmlDocument();
            if (string.IsNullOrEmpty(data) || data.Trim('\uFEFF', ' ', '\t', '\r', '\n').Length == 0)
            {
                document.AppendChild(document.CreateElement(name));
            }
            else
            {
                document.LoadXml(data.TrimStart('\uFEFF'));
            }
            return new XmlGraphSerializer(document.DocumentElement);
        }
    }
}
