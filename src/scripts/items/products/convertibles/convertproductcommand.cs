/*
 * Converts a whole number of batches of a convertible product without payment. It removes factor ×
 * RequiredAmount parts and adds factor × ResultAmount of the result template. It then raises the
 * converted statistic by the number of results and publishes ProductConvertedMessage. Example:
 * RequiredAmount 5, ResultAmount 1, factor 3 removes 15 parts and adds 3 results, with the
 * statistic going up by 3. The factor comes from the manager's popups: 1 for the single popup, or
 * the pager choice.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
    public class ConvertProductCommand : AbstractCommand
    {
        IUserProduct _product;
        int _amountFactor;
        IUserProduct _result;

        public ConvertProductCommand(IUserProduct product, int amountFactor)
        {
            _product = product;
            _amountFactor = amountFactor;
        }

        protected override void ExecuteCommand()
        {
            var productConvertibleExtension = _product.ProductTemplate.GetExtensionData<ConvertibleProductExtension>();
            // The template is looked up again from the Result id rather than read from the
            // extension's ResultTemplate.
            var resultTemplate = _productManager.GetTemplate(productConvertibleExtension.Result);
            var productAmount = _amountFactor * productConvertibleExtension.RequiredAmount;
            var resultAmount = _amountFactor * productConvertibleExtension.ResultAmount;
            _productManager.GetWarehouse().RemoveProduct(_product.ProductId, productAmount);
            // _result is kept so AddTransferData can report the new user product's id.
            _result = _productManager.GetWarehouse().AddProduct((string)resultTemplate.Id, (uint)resultAmount);
            // The statistic increases by the number of results created, not by the number of
            // conversions.
            _statistics.IncrementStat(StatisticTypes.getProductConvertedField((string)resultTemplate.Id), resultAmount);
            _messageBus.Publish(new ProductConvertedMessage(this));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("product_id", _product.ProductId);
            data.Add("factor", _amountFactor);
            data.Add("result_user_product_id", _result.Id);
        }

        public override string CommandName
        {
            get
            {
                return "convertProduct";
            }
        }
    }
}
