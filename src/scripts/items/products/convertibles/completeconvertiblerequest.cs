/*
 * Paid request that finishes a convertible product by buying its missing parts in dust or premium
 * currency. It then swaps all held parts for one result product. CalcPrice is static so
 * ProductConverterManager can quote both prices before building a request; the constructor uses
 * the same method to hand its price to the base request. ExecuteCommand fills _result, which
 * AddTransferData then sends. On success it plays a sound, effects and a drop animation. It also
 * bumps the same converted-product statistic that ConvertProductCommand increments.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Modules.Items.Products;
using System;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Items.Crafting;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using System.Collections.Generic;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
    public class CompleteConvertibleRequest : BasePaymentRequest<CompleteConvertibleRequest>
    {
        private IUserProduct _part;
        private IUserProduct _result;
        private bool _usePremium;

        public CompleteConvertibleRequest(IUserProduct part, bool usePremium = false) : base(CalcPrice(part, usePremium), 1)
        {
            _part = part;
            _usePremium = usePremium;
        }

        /// <summary>
        /// Price for the parts still missing: missingAmount = RequiredAmount - Count. It expects
        /// Count below RequiredAmount, which is the only case in which the manager calls it. Dust
        /// path example: RequiredDust 20 with 3 parts missing gives 60 dust.
        /// </summary>
        public static IBasePrice CalcPrice(IUserProduct part, bool usePremium = false)
        {
            var convertExt = part.ProductTemplate.GetExtensionData<ConvertibleProductExtension>();
            var reqAmount = convertExt.RequiredAmount;
            var missingAmount = convertExt.RequiredAmount - part.Count;

            if (usePremium)
            {
                var shopInfo = part.ProductTemplate.GetExtensionData<ProductShopInfo>();
                var price = (VOPrice)shopInfo.Price;
                // A premium shop price is used as is. Any other currency is divided by 250 and
                // rounded up, so an amount of 1000 becomes 4.
                var fullPriceAmount = price.Currency == Currency.Premium ? price.Amount : (uint)Mathf.CeilToInt((float)price.Amount / 250);

                // This is the premium cost per missing part, using float division before the
                // ceiling. Example: full price 10, RequiredAmount 4, factor 2 gives 10/4*2 = 5 per
                // part. With 3 parts missing, the price is 15 premium.
                var premium = (uint)Mathf.CeilToInt((float)fullPriceAmount / reqAmount * (uint)Const.Get("complete_product_premium_factor"));

                return new VOPrice(premium * (uint)missingAmount, Currency.Premium);
            }
            else
            {
                var craftInfo = part.ProductTemplate.GetExtensionData<CraftableInfo>();
                return new VOPrice(craftInfo.RequiredDust * (uint)missingAmount, Currency.Dust);
            }
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // All held parts are removed, not just RequiredAmount. The purchased missing parts are
            // never added to the warehouse.
            _productManager.GetWarehouse().RemoveProduct(_part.ProductId, _part.Count);
            // Exactly one result is added, taken from the extension's ResultTemplate. ResultAmount
            // is not used on this path.
            _result = _productManager.GetWarehouse().AddProduct((string)_part.ProductTemplate.GetExtensionData<ConvertibleProductExtension>().ResultTemplate.Id, 1);
            Sounds.PlaySound("upgrade");
            EffectsHelper.PlayDropProduct(_messageBus, _result.ProductTemplate, true);
            var particlerEffect = new ParticleVisualEffect(new Vector3(0.5f, 0.5f), Vector3.zero, "XPSparcleEffect_Explosion");
            _messageBus.Publish(new EffectMessage(this, particlerEffect));
            // The statistic key comes from the result product id. ConvertProductCondition and
            // ProductCompletedCondition watch this key.
            _statistics.IncrementStat(StatisticTypes.getProductConvertedField(_result.ProductId));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("product_id", _part.ProductId);
            // _result is set only in ExecuteCommand, so that must run first.
            data.Add("result_user_product_id", _result.Id);
            data.Add("use_premium", _usePremium);
        }

        public override string CommandName
        {
            get
            {
                return "completeParts";
            }
        }
    }
}
