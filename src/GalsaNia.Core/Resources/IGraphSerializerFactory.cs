namespace GalsaNia.Core.Resources
{
    public interface IGraphSerializerFactory
    {
        /// <summary>
        /// The root node of the graph written in data; an empty graph with a root of the given name when data is empty.
        /// </summary>
        IGraphSerializer CreateSerializer(string name, string data);
    }
}
