using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using Xunit;

namespace Quatatia.Tests.WebServices
{
    public class JsonConverterTests
    {
        private readonly IJsonConverter _converter = new JsonDotNetConverter();

        [Fact]
        public void ACreationConverterBuildsTheTypeItChoosesAndFillsItFromTheObject()
        {
            var info = _converter.DeserializeObject<IUserProductInfo>("{\"type\":\"EnclosureUserProductInfo\",\"completed\":true,\"Space\":6,\"Extensions\":1}");

            var enclosure = Assert.IsType<EnclosureUserProductInfo>(info);
            Assert.True(enclosure.Completed);
            Assert.Equal(6, enclosure.Space);
            Assert.Equal(1, enclosure.Extensions);
            Assert.Equal("EnclosureUserProductInfo", enclosure.Type);
        }

        [Fact]
        public void ACreationConverterReadsNullAsNullAndWritesTheObjectPlainly()
        {
            Assert.Null(_converter.DeserializeObject<IUserProductInfo>("null"));

            var text = _converter.SerializeObject(new EnclosureUserProductInfo { Type = "EnclosureUserProductInfo", Completed = true, Space = 4 });
            var back = (EnclosureUserProductInfo)_converter.DeserializeObject<IUserProductInfo>(text);
            Assert.True(back.Completed);
            Assert.Equal(4, back.Space);
        }

        [Fact]
        public void PopulatingKeepsWhatTheTextDoesNotName()
        {
            var info = new EnclosureUserProductInfo { Space = 4, Extensions = 2 };

            _converter.PopulateObject(info, "{\"Space\":8,\"cells\":null}", false);

            Assert.Equal(8, info.Space);
            Assert.Equal(2, info.Extensions);
        }
    }
}
