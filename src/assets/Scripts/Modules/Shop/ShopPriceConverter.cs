/*
 * JSON creation converter that maps the "type" field of a price object to the matching concrete
 * IBasePrice class. The field is parsed case-insensitively into PriceType, and Product, Balance
 * and Composite each map to one class. A name that is not in the enum makes Enum.Parse throw. A
 * valid PriceType with no mapped class raises ArgumentException.
 */
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Shop
{
  public class ShopPriceConverter : JsonCreationConverter<IBasePrice>
  {
    public override bool CanConvert(Type objectType)
    {
      // Only the exact interface type is claimed, not implementing classes.
      bool canConvert = objectType == typeof(IBasePrice);
      return canConvert;
    }

    protected override IBasePrice Create(Type objectType, JObject jObject)
    {
      PriceType type = (PriceType)Enum.Parse(typeof(PriceType), jObject["type"].ToString(), true);
      var price = GetShopPriceByType(type);
      if (price != null)
      {
        return price;
      }

      throw new ArgumentException("could not create Price for price_type: " + jObject["type"]);
    }

    private IBasePrice GetShopPriceByType(PriceType type)
    {
      // Left null for unmapped price types, which Create turns into an exception.
      IBasePrice shopPrice = null;

      switch (type)
      {
        case PriceType.Product:
          shopPrice = new ProductPrice();
          break;
        case PriceType.Balance:
          shopPrice = new VOPrice();
          break;
        case PriceType.Composite:
          shopPrice = new VOCompositePrice();
          break;
      }

      return shopPrice;
    }
  }
}
