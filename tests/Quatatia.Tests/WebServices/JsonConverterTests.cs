/*
 * Checks how JsonDotNetConverter handles polymorphic and partial data: a product info's type field
 * picks its concrete class, null and round trips read correctly, PopulateObject leaves unnamed
 * members alone, shop prices inside product templates are resolved by their type, and prices and
 * building types are read from plain values. Each test gets a new converter.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using Xunit;

namespace Quatatia.Tests.WebServices
{
    public class JsonConverterTests
    {
        private readonly IJsonConverter _converter = new JsonDotNetConverter();

        [Fact]
        public void ACreationConverterBuildsTheTypeItChoosesAndFillsItFromTheObject()
        {
            // Only the interface is requested; the "type" field selects EnclosureUserProductInfo,
            // and the other fields fill it.
            var info = _converter.DeserializeObject<IUserProductInfo>("{\"type\":\"EnclosureUserProductInfo\",\"completed\":true,\"Space\":6,\"Extensions\":1}");

            var enclosure = Assert.IsType<EnclosureUserProductInfo>(info);
            Assert.True(enclosure.Completed);
            Assert.Equal(6, enclosure.Space);
            Assert.Equal(1, enclosure.Extensions);
            // Type keeps the value that chose the class.
            Assert.Equal("EnclosureUserProductInfo", enclosure.Type);
        }

        [Fact]
        public void ACreationConverterReadsNullAsNullAndWritesTheObjectPlainly()
        {
            // A JSON null yields null, not an empty object.
            Assert.Null(_converter.DeserializeObject<IUserProductInfo>("null"));

            // The object is written and read back through the interface; Type is set so the reader
            // has a class to choose.
            var text = _converter.SerializeObject(new EnclosureUserProductInfo { Type = "EnclosureUserProductInfo", Completed = true, Space = 4 });
            var back = (EnclosureUserProductInfo)_converter.DeserializeObject<IUserProductInfo>(text);
            Assert.True(back.Completed);
            Assert.Equal(4, back.Space);
        }

        [Fact]
        public void PopulatingKeepsWhatTheTextDoesNotName()
        {
            var info = new EnclosureUserProductInfo { Space = 4, Extensions = 2 };

            // Only Space and cells appear in the text, so Extensions must keep its 2.
            _converter.PopulateObject(info, "{\"Space\":8,\"cells\":null}", false);

            Assert.Equal(8, info.Space);
            Assert.Equal(2, info.Extensions);
        }

        [Fact]
        public void AProductTemplatesShopPriceIsReadByItsType()
        {
            // as the product manager gets its templates (TemplateRequest) and the shop extends them
            var products = _converter.DeserializeObject<GetProductsResponse>("{\"Templates\":["
                + "{\"_id\":\"bench\",\"shop_info\":{\"price\":{\"type\":\"Balance\",\"price\":50,\"currency\":\"Premium\"},\"sell_price\":20}},"
                + "{\"_id\":\"fountain\",\"shop_info\":{\"price\":{\"type\":\"Composite\",\"amount\":1,\"prices\":[{\"type\":\"Balance\",\"price\":300,\"currency\":\"Default\"},{\"type\":\"Product\",\"product_id\":\"bench\",\"amount\":2}]}}}]}");
            // The handler is built with nulls because only GetExtensionData is used, once for each
            // template's extension token.
            var handler = new ProductShopInfoHandler(null, null, null, null, null);
            var shop = products.Templates.ConvertAll(t => (ProductShopInfo)handler.GetExtensionData(t, t.ExtensionInfoToken));

            // A Balance price becomes a VOPrice, and "Premium" maps to Currency.Premium.
            var balance = Assert.IsType<VOPrice>(shop[0].Price);
            Assert.Equal(50u, balance.Amount);
            Assert.Equal(Currency.Premium, balance.Currency);
            Assert.Equal(20u, shop[0].SellPrice);
            // A Composite price keeps its parts in order: a Balance part, then a Product part
            // naming two benches.
            var composite = Assert.IsType<VOCompositePrice>(shop[1].Price);
            Assert.Equal(Currency.Default, Assert.IsType<VOPrice>(composite.Prices[0]).Currency);
            var product = Assert.IsType<ProductPrice>(composite.Prices[1]);
            Assert.Equal("bench", (string)product.ProductId);
            Assert.Equal(2u, product.Amount);
        }

        [Fact]
        public void APriceAndABuildingTypeAreReadWhereverTheyStand()
        {
            // An empty object yields null, not a price filled with defaults.
            Assert.Null(_converter.DeserializeObject<VOPrice>("{}"));
            // The lowercase "dust" still maps to Currency.Dust.
            Assert.Equal(Currency.Dust, _converter.DeserializeObject<VOPrice>("{\"price\":3,\"currency\":\"dust\"}").Currency);
            // A bare JSON string is enough to build a BuildingType.
            Assert.Equal("ticket_office", _converter.DeserializeObject<BuildingType>("\"ticket_office\"").TypeString);
        }
    }
}
