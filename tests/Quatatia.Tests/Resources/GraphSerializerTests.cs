/*
 * Reads XML strings through the factory into a root node and checks the node interface. It covers
 * lookup by name and by slash path, child listing, attributes with defaults, appended children,
 * empty input and a leading byte order mark.
 */
using System.Linq;
using GalsaNia.Core.Resources;
using Xunit;

namespace Quatatia.Tests.Resources
{
    public class GraphSerializerTests
    {
        /// <summary>
        /// The endpoint text has spaces around it and a comment sits between the cells, so the
        /// tests can show that text is kept as written and that comments are not listed.
        /// </summary>
        private const string Xml =
            "<config><remote><endpoint> http://host/ </endpoint></remote>" +
            "<cell x=\"1\" y=\"2\"/><!-- a comment --><cell x=\"3\"/><other/></config>";

        private static IGraphSerializer Read(string xml)
        {
            return new XmlGraphSerializerFactory().CreateSerializer("config", xml);
        }

        [Fact]
        public void FindsAChildByNameAndByASlashPath()
        {
            IGraphSerializer root = Read(Xml);

            Assert.Equal("remote", root.GetChildNode("remote").Name);
            Assert.Equal(" http://host/ ", root.GetChildNode("remote/endpoint").Text);
            // A missing last or first segment of a path gives null rather than throwing.
            Assert.Null(root.GetChildNode("remote/credentials"));
            Assert.Null(root.GetChildNode("missing/endpoint"));
        }

        [Fact]
        public void ListsTheChildElementsOfAName()
        {
            IGraphSerializer root = Read(Xml);

            Assert.Equal(new[] { "1", "3" }, root.GetChildNodes("cell").Select(c => c.GetAttribute("x", null)));
            // Only elements are listed, in document order; the comment node between the cells is
            // left out.
            Assert.Equal(new[] { "remote", "cell", "cell", "other" }, root.GetChildNodes().Select(c => c.Name));
            Assert.Empty(root.GetChildNodes("nothing"));
        }

        [Fact]
        public void GivesTheDefaultForAMissingAttribute()
        {
            IGraphSerializer second = Read(Xml).GetChildNodes("cell").Last();

            Assert.True(second.HasAttribute("x"));
            Assert.False(second.HasAttribute("y"));
            Assert.Equal("0", second.GetAttribute("y", "0"));
            Assert.Null(second.GetAttribute("y", null));
        }

        [Fact]
        public void CreatedChildComesAfterTheReadOnes()
        {
            IGraphSerializer root = Read("<config><timeout>5</timeout></config>");

            // Creating a second timeout appends a new child; lookup by name returns the first one,
            // so the read value 5 stays.
            root.CreateChildNode("timeout").Text = "20";
            root.CreateChildNode("maxTimeout").Text = "30";

            Assert.Equal("5", root.GetChildNode("timeout").Text);
            Assert.Equal("30", root.GetChildNode("maxTimeout").Text);
        }

        [Fact]
        public void EmptyDataGivesAnEmptyRootOfTheName()
        {
            // With no data, the root still takes the name the factory is given and has no
            // children.
            IGraphSerializer root = new XmlGraphSerializerFactory().CreateSerializer("manifest", "");

            Assert.Equal("manifest", root.Name);
            Assert.Empty(root.GetChildNodes());
        }

        [Fact]
        public void ReadsDataThatBeginsWithAByteOrderMark()
        {
            Assert.Equal("config", Read("\uFEFF<?xml version=\"1.0\"?><config/>").Name);
        }
    }
}
