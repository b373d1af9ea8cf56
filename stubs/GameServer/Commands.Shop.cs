// Stand-in for the game's server: the commands of the shop, the warehouse's products and the currencies
// (buying and unlocking products, buy limits, product parts, diamonds, special offers and bank packages and their
// expiry, videos watched and their points). Each paid command's price comes from the stand-in's templates: a product's "shop_info"
// (products.getProducts), the game constants, a special offer's template (payment.getSpecialOffers).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Commands
    {
        partial void RegisterShop()
        {
            _handlers["buyItem"] = BuyItem;
            _prices["buyItem"] = d => Times(ShopInfo((string)d["id"])?["price"], (int)d["amount"]);
            _handlers["extendBuyLimit"] = ExtendBuyLimit;
            _prices["extendBuyLimit"] = d => new JObject
            {
                { "price", (int)(_state.Constant("extend_buy_limit_base_price") + ((int?)UserProduct((string)d["product_id"])?["extended_buy_count"] ?? 0) * _state.Constant("extend_buy_limit_increase_factor")) },
                { "currency", "premium" }
            };
            _handlers["unlockProduct"] = UnlockProduct;
            _prices["unlockProduct"] = d => ShopInfo((string)d["product_id"])?["unlock_price"];
            _handlers["exchangeDiamonds"] = ExchangeDiamonds;
            _prices["exchangeDiamonds"] = d => new JObject { { "price", (int)d["diamond_amount"] }, { "currency", "premium" } };
            _handlers["completeParts"] = CompleteParts;
            _prices["completeParts"] = CompletePartsPrice;
            _handlers["convertProduct"] = ConvertProduct;
            _handlers["millCraftable"] = MillCraftable;
            _handlers["buySpecialOffer"] = BuySpecialOffer;
            _prices["buySpecialOffer"] = d => SpecialOfferTemplate((string)d["id"])?["price"];
            _handlers["getCurrentOffers"] = d => Done(new JObject { { "new_offers", CurrentOffers() } });
            _handlers["specialOfferExpired"] = SpecialOfferExpired;
            _handlers["paymentPackageExpired"] = PaymentPackageExpired;
            _handlers["receiveVideoRewards"] = ReceiveVideoRewards;
            _handlers["redeemVideoPoints"] = RedeemVideoPoints;
        }

        private JToken ProductTemplate(string productId)
        {
            var products = _state.Template("products", "getProducts");
            return products == null ? null : products["Templates"].FirstOrDefault(p => (string)p["_id"] == productId);
        }

        private JToken ShopInfo(string productId)
        {
            return ProductTemplate(productId)?["shop_info"];
        }

        private JObject UserProduct(string productId)
        {
            return Warehouse.OfType<JObject>().FirstOrDefault(p => (string)p["product_id"] == productId);
        }

        private JToken SpecialOfferTemplate(string offerId)
        {
            var offers = _state.Template("payment", "getSpecialOffers") as JArray;
            return offers == null ? null : offers.FirstOrDefault(o => (string)o["_id"] == offerId);
        }

        /// <summary>
        /// A product bought from the shop goes into the warehouse and counts against its buy limit.
        /// </summary>
        private JObject BuyItem(JObject data)
        {
            string productId = (string)data["id"];
            if (ShopInfo(productId) == null)
            {
                return Failed("the shop does not sell " + productId);
            }
            int amount = (int)data["amount"];
            AddProduct(productId, amount, (string)data["user_product_id"]);
            var product = UserProduct(productId);
            product["buy_count"] = ((int?)product["buy_count"] ?? 0) + amount;
            return Done();
        }

        /// <summary>
        /// The product's buy limit grows by its shop_info's buy_limit_increase_amount.
        /// </summary>
        private JObject ExtendBuyLimit(JObject data)
        {
            string productId = (string)data["product_id"];
            var product = UserProduct(productId);
            var shopInfo = ShopInfo(productId);
            if (product == null || shopInfo == null)
            {
                return Failed("no buy limit of " + productId);
            }
            product["extended_buy_count"] = ((int?)product["extended_buy_count"] ?? 0) + (int)(float)shopInfo["buy_limit_increase_amount"];
            return Done();
        }

        /// <summary>
        /// The product can be bought before its level.
        /// </summary>
        private JObject UnlockProduct(JObject data)
        {
            string productId = (string)data["product_id"];
            if (UserProduct(productId) == null)
            {
                AddProduct(productId, 0, (string)data["user_product_id"]);
            }
            UserProduct(productId)["manually_unlocked"] = true;
            return Done();
        }

        /// <summary>
        /// Diamonds (premium) become coins at the game constant default_to_premium_factor.
        /// </summary>
        private JObject ExchangeDiamonds(JObject data)
        {
            _state.ChangeBalance("default", (int)((int)data["diamond_amount"] * _state.Constant("default_to_premium_factor")));
            return Done();
        }

        /// <summary>
        /// What completing a product's parts costs (CompleteConvertibleRequest.CalcPrice): the dust of its
        /// crafting_info for each missing part, or with premium its share of the shop price.
        /// </summary>
        private JToken CompletePartsPrice(JObject data)
        {
            var template = ProductTemplate((string)data["product_id"]);
            var convertible = template?["convertible_info"];
            if (convertible == null)
            {
                return null;
            }
            int required = (int)convertible["required_amount"];
            int missing = required - ProductCount((string)data["product_id"]);
            if (!(bool)data["use_premium"])
            {
                return template["crafting_info"] == null ? null : new JObject { { "price", (int)template["crafting_info"]["required_dust"] * missing }, { "currency", "dust" } };
            }
            var price = template["shop_info"]?["price"];
            if (price == null || price["price"] == null)
            {
                return null;
            }
            float full = ((string)price["currency"]).ToLowerInvariant() == "premium" ? (int)price["price"] : (float)Math.Ceiling((int)price["price"] / 250f);
            int premium = (int)Math.Ceiling(full / required * (int)_state.Constant("complete_product_premium_factor"));
            return new JObject { { "price", premium * missing }, { "currency", "premium" } };
        }

        /// <summary>
        /// The product's parts make its result: every part is used, the result goes into the warehouse.
        /// </summary>
        private JObject CompleteParts(JObject data)
        {
            string productId = (string)data["product_id"];
            var convertible = ProductTemplate(productId)?["convertible_info"];
            if (convertible == null)
            {
                return Failed(productId + " has no parts to complete");
            }
            AddProduct(productId, -ProductCount(productId), null);
            AddProduct((string)convertible["result"], 1, (string)data["result_user_product_id"]);
            return Done();
        }

        /// <summary>
        /// Parts become their result: factor times required_amount parts make factor times result_amount.
        /// </summary>
        private JObject ConvertProduct(JObject data)
        {
            string productId = (string)data["product_id"];
            var convertible = ProductTemplate(productId)?["convertible_info"];
            int factor = (int)data["factor"];
            int parts = factor * (convertible == null ? 0 : (int)convertible["required_amount"]);
            if (convertible == null || factor < 1 || ProductCount(productId) < parts)
            {
                return Failed("not enough parts of " + productId);
            }
            AddProduct(productId, -parts, null);
            AddProduct((string)convertible["result"], factor * (int)convertible["result_amount"], (string)data["result_user_product_id"]);
            return Done();
        }

        /// <summary>
        /// Products are milled into dust, their crafting_info's dust_gain each.
        /// </summary>
        private JObject MillCraftable(JObject data)
        {
            string productId = (string)data["product_id"];
            var crafting = ProductTemplate(productId)?["crafting_info"];
            int amount = (int)data["amount"];
            if (crafting == null || amount < 1 || ProductCount(productId) < amount)
            {
                return Failed("cannot mill " + amount + " " + productId);
            }
            AddProduct(productId, -amount, null);
            _state.ChangeBalance("dust", amount * (int)crafting["dust_gain"]);
            return Done();
        }

        /// <summary>
        /// The player's special offers that have not expired.
        /// </summary>
        private JArray CurrentOffers()
        {
            var offers = (JArray)_state.User["special_offers"];
            foreach (var expired in offers.Where(o => (long)o["offer_expiration_time"] <= _state.Clock()).ToList())
            {
                expired.Remove();
            }
            return offers;
        }

        /// <summary>
        /// The player's special offers named have expired (when the client saw it) or their template is deprecated:
        /// they are gone. The answer (SpecialOfferExpiredResponse) holds no new offers: the stand-in hands out none.
        /// </summary>
        private JObject SpecialOfferExpired(JObject data)
        {
            // (a minute's leeway for the client's clock, as an employee's contract expires)
            long now = CommandTime(data) + 60;
            var offers = (JArray)_state.User["special_offers"];
            var named = (data["offers"] as JArray ?? new JArray()).Select(o => offers.FirstOrDefault(each => (string)each["_id"] == (string)o)).ToList();
            if (named.Any(o => o != null && (long)o["offer_expiration_time"] > now && (string)SpecialOfferTemplate((string)o["_id"])?["type"] != "deprecated"))
            {
                return Failed("an offer of " + data["offers"].ToString(Newtonsoft.Json.Formatting.None) + " has not expired");
            }
            foreach (var offer in named.Where(o => o != null))
            {
                offer.Remove();
            }
            return Done(new JObject());
        }

        /// <summary>A bank package the player had unlocked (unlocked_payment_packages) has expired: it is gone.</summary>
        private JObject PaymentPackageExpired(JObject data)
        {
            var packages = (JArray)_state.User["unlocked_payment_packages"];
            var package = packages.FirstOrDefault(p => (string)p["_id"] == (string)data["package_id"]);
            if (package == null || (long)package["package_expiration_time"] > CommandTime(data) + 60)
            {
                return Failed("no expired package " + data["package_id"]);
            }
            package.Remove();
            return Done();
        }

        /// <summary>
        /// A special offer of the player's grants its template's rewards (balances, products); a unique one is
        /// gone once bought. The answer holds the payment's and the offers left (BuySpecialOfferResponse).
        /// </summary>
        private JObject BuySpecialOffer(JObject data)
        {
            string offerId = (string)data["id"];
            var offer = CurrentOffers().FirstOrDefault(o => (string)o["_id"] == offerId);
            var template = SpecialOfferTemplate(offerId);
            if (offer == null || template == null)
            {
                return Failed("no special offer " + offerId);
            }
            var rewards = (JArray)template["rewards"];
            GrantRewards(rewards, data["action_params"]);
            if ((bool?)template["unique"] ?? false)
            {
                offer.Remove();
            }
            return Done(new JObject
            {
                { "payment_response", new JObject { { "Result", "Success" }, { "error_reason", "None" } } },
                { "new_offers", CurrentOffers() }
            });
        }

        /// <summary>
        /// A video watched (UserAdInfos.VideoWatched): it is tracked at its time and brings a video point.
        /// </summary>
        private JObject ReceiveVideoRewards(JObject data)
        {
            ((JArray)_state.User["video_ads"]).Add(_state.Clock());
            _state.User["video_ad_points"] = ((int?)_state.User["video_ad_points"] ?? 0) + 1;
            return Done();
        }

        /// <summary>
        /// The video points the player has collected become premium, one for every videos_per_premium of them.
        /// </summary>
        private JObject RedeemVideoPoints(JObject data)
        {
            int required = (int)_state.Constant("videos_per_premium");
            int points = (int?)_state.User["video_ad_points"] ?? 0;
            if (required < 1 || points < required)
            {
                return Failed("not enough video points");
            }
            _state.ChangeBalance("premium", points / required);
            _state.User["video_ad_points"] = points % required;
            return Done();
        }
    }
}
