/*
 * Is a premium-currency payment request that raises the buy limit of an owned product. The base
 * constructor receives a price built from game constants: a base price plus the product's
 * ExtendedBuyCount times an increase factor. Each extension therefore costs more than the last.
 * After the base payment execution runs, ExtendedBuyCount grows by the product's
 * BuyLimitIncreaseAmount, and the product id is added to the base transfer data.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Construction;

namespace GalsaNia.Quatatia.Modules.Extension.Commands
{
	public class ExtendBuyLimitCommand : BasePaymentRequest<ExtendBuyLimitCommand>
	{
		private IUserProduct _userProduct;

		/// <summary>
		/// CalcPrice is static because it runs in the base-constructor argument, before
		/// _userProduct is assigned; the quantity is fixed at one.
		/// </summary>
		public ExtendBuyLimitCommand(IUserProduct userProduct) : base(CalcPrice(userProduct), 1u)
		{
			_userProduct = userProduct;
		}
		
		protected override void ExecuteCommand()
		{
			base.ExecuteCommand();
			
			// Runs after base.ExecuteCommand, so the next price computed by CalcPrice reflects the
			// raised count.
			_userProduct.ExtendedBuyCount += (int)_userProduct.ProductTemplate.GetExtensionData<ProductShopInfo>().BuyLimitIncreaseAmount;
		}

		private static IBasePrice CalcPrice(IUserProduct userProduct)
		{
			var gameConstants = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IGameConstants>();
			var baseCost = (uint)gameConstants.GetNumber("extend_buy_limit_base_price");
			var factor = gameConstants.GetNumber("extend_buy_limit_increase_factor");

			// Example: base price 10, factor 5 and two earlier extensions give 10 + 10 = 20
			// premium. The cast to uint drops any fraction of the product.
			return new VOPrice(baseCost + (uint)(userProduct.ExtendedBuyCount * factor), Currency.Premium);
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			base.AddTransferData(data);
			data.Add("product_id", _userProduct.ProductId);
		}

		public override string CommandName
		{
			get
			{
				return "extendBuyLimit";
			}
		}
	}
}
