/*
 * Trade slot record deserialized from JSON. Its raw price fields can only be set, and they are
 * read only through the lazily built Price.
 */
namespace GalsaNia.Quatatia.Modules.Trade
{
    using Newtonsoft.Json;

    using Payment;

    public class VOTradeSlot<TTradable>
    {
        [JsonProperty("buy_option_id")]
        public int BuyOptionId { get; set; }

        public string Identifier { get; set; }

        public string Type { get; set; }

        public VOTradeOffer<TTradable> Offer { get; set; }

        /// <summary>
        /// The public setters let deserialization fill these values. The private getters keep them
        /// readable only inside the class, where Price uses price and currency.
        /// </summary>
        public int price_id { private get; set; }
        public uint price { private get; set; }
        public Currency currency { private get; set; }
        public int min_level { private get; set; }

        private IPrice _price = null;

        public IPrice Price
        {
            get
            {
                // Built once from price and currency on first read and then cached. Later changes
                // to those fields do not show up in Price.
                if (_price == null)
                {
                    _price = new VOPrice(price, currency);
                }

                return _price;
            }
        }
    }
}
