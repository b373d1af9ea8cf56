/*
 * A serializable list of product templates; Templates stays null until it is set.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Products.DataTransfer
{
    [Serializable]
    public class GetProductsResponse
    {
        public GetProductsResponse()
        {
        }

        public System.Collections.Generic.List<VOProductTemplate> Templates { get; set; }
    }
}
