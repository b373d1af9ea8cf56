/*
 * Trigger action that puts amount units of product_id into the warehouse. It remembers the
 * resulting user product, and AddParams later sends that product's Id to the backend. Execute must
 * therefore run before AddParams. The visualization members share a template cache that is
 * resolved on first use. They supply the tooltip, icons, texts, rarity and drop effect, mostly
 * keyed by product_id.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Core.Service;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;
using GalsaNia.Quatatia.Modules.Triggers.Actions.Generation;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Triggers.Actions.ToolTip;
using GalsaNia.WonderlandEditor;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products.ToolTip;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [System.Serializable]
    [Description("This action adds a product to the users inventory or, if there is no space, sends a mail with the product as attachment.")]
    public class AddProductAction : VOAction, IVisualizableAction, IAction
    {
        [ExcelField("items", "identifier", false)]
        [TypeConverter(typeof(ExcelFieldConverter))] 
        public string product_id
        {
            get;
            set;
        }

        public uint amount
        {
            get;
            set;
        }
        
        [DefaultValue(false)]
        [Description("Featured actions receive a special highlight in the UI.")]
        [JsonProperty("featured")]
        public FeaturedType Featured 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Runtime-only caches, kept out of serialization. A loaded action resolves the template
        /// again and needs Execute before its added product is known.
        /// </summary>
        [System.NonSerialized]
        private IProductTemplate _product;

        [System.NonSerialized]
        private IUserProduct _addedProduct;

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            _addedProduct = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().AddProduct(product_id, amount, true, null, null); 
        }

        protected override void AddParams(Dictionary<string, object> backendParams)
        {
            base.AddParams(backendParams);
            // Reads the user product stored by Execute.
            backendParams.Add("user_product_id", _addedProduct.Id);
        }

        /// <summary>
        /// Resolves the template from product_id on first access and caches it. A null lookup is
        /// not cached, so it is retried on the next access.
        /// </summary>
        private IProductTemplate Product
        {
           get 
            { 
                if(_product == null) 
                {
                    _product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(product_id);
                }
                
                return _product; 
            } 
        }

        #region IVisualizableAction implementation

        /// <summary>
        /// JsonIgnore and Browsable(false) keep this fixed value out of the JSON and out of
        /// property grids.
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        public ActionSortValue SortValue 
        {
            get { return ActionSortValue.Products; }
        }

        public IToolTipConfig GetToolTipConfig (ActionToolTipTrigger trigger)
        {
            return new ProductToolTipConfig(Product, trigger);
        }

        public string GetIconName ()
        {
            return ProductUtils.GetProductImageName(product_id);
        }

        public UnityEngine.Sprite GetIcon ()
        {
            return ProductUtils.GetProductImageSprite(product_id);
        }

        public UnityEngine.Sprite GetSubIcon ()
        {
            // Convertible products get a puzzle sub-icon; all other products get none.
            return Product.HasExtensionData<ConvertibleProductExtension>() ? IconUtils.GetIcon("puzzle-white-big") : null;
        }
        public string GetAmountText()
        {
            // For example, an amount of 3 becomes "3x", and GetAmountWithName then gives "3x "
            // followed by the translated name.
            return amount + "x";          
        }

        public string GetDescription ()
        {
            return ProductUtils.GetDescriptionTranslation(product_id);
        }

        public string GetAmountWithName()
        {
            return GetAmountText() + " " + ProductUtils.GetTranslation(product_id);
        }



        public bool PlayExecuteEffect(Vector3 startPos)
        {
            // Plays the drop effect for the cached template at the start position and always
            // reports true.
            EffectsHelper.PlayDropProduct(ServiceLocator.Instance.GetService<IMessageBus>(), Product, startPos, true);
            return true;
        }

        public ProductRarity GetRarity()
        {
            return Product.Rarity;
        }

        #endregion


    }
}
