/*
 * A trigger action that adds a number of baby animals of one configured kind to the player's
 * warehouse. The animal id is resolved lazily through the construction manager to a product
 * template. That template is cached and feeds both Execute and the visualisation members that
 * supply icons, tooltips and text. Execute stores the added warehouse product so that AddParams
 * can later report its id to the backend, so Execute has to run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.Items.Products.ToolTip;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Triggers.Actions.ToolTip;
using GalsaNia.Quatatia.Park.Messages;

using Newtonsoft.Json;

using UnityEngine;

using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
	[Serializable]
	public class AddAnimalBabyAction : VOAction, IVisualizableAction
	{
		/// <summary>
		/// Runtime-only caches excluded from serialization: _product fills on the first access to
		/// Product, and _addedProduct fills in Execute.
		/// </summary>
		[NonSerialized]
		private IProductTemplate _product;
		[NonSerialized]
		private IUserProduct _addedProduct;

        [ExcelField("Tiere", "identifier", false)]
        [TypeConverter(typeof(ExcelFieldConverter))]
		public string animal_id { get; set; }

		/// <summary>
		/// Number of babies added by Execute and shown by GetAmountText.
		/// </summary>
		public uint amount { get; set; }

		[BrowsableAttribute(false)]
		[JsonIgnoreAttribute]
		public ActionSortValue SortValue
		{
			get
			{
				return ActionSortValue.Products;
			}
		}

		public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
		{
            // Every unit added carries info that marks it as a baby.
            var userInfo = new Items.Products.UserProductInfo.AnimalUserProductInfo
            {
                IsBaby = true
            };

			var productManager = ServiceLocator.Instance.GetService<IProductManager>();
			_addedProduct = productManager.GetWarehouse().AddProduct(Product.Id, amount, true, userInfo);
		}

		[DescriptionAttribute("Featured actions receive a special highlight in the UI.")]
		[DefaultValueAttribute(false)]
		[JsonProperty("featured")]
		public FeaturedType Featured { get; set; }

		protected override void AddParams(Dictionary<string, object> backendParams)
		{
			base.AddParams(backendParams);

			// Relies on Execute having stored _addedProduct.
			backendParams.Add("user_product_id", _addedProduct.Id);
		}

		private IProductTemplate Product
		{
			get
			{
				// Resolved once through the construction plan for animal_id and reused after that.
				if (_product == null)
				{
					var constructionManager = ServiceLocator.Instance.GetService<IConstructionManager>();
                    _product = constructionManager.GetPlanForObject(animal_id).ProductTemplate;
				}
				return _product;
			}
		}

        public IToolTipConfig GetToolTipConfig(ActionToolTipTrigger trigger)
        {
            return new ProductToolTipConfig(Product, trigger);
        }

        public string GetIconName()
        {
            return ProductUtils.GetProductImageName(Product.Id);
        }

        public Sprite GetIcon()
        {
            return ProductUtils.GetProductImageSprite(Product.Id);
        }

        public Sprite GetSubIcon()
        {
            // Adds a puzzle sub-icon only for products that have convertible extension data.
            return Product.HasExtensionData<ConvertibleProductExtension>() ? IconUtils.GetIcon("puzzle-white-big") : null;
        }

        public string GetAmountText()
        {
            // E.g. amount 3 gives "3x", and GetAmountWithName then gives "3x " followed by the
            // translated name.
            return amount + "x";
        }

        public string GetDescription()
        {
            return ProductUtils.GetDescriptionTranslation(Product.Id);
        }

        public string GetAmountWithName()
        {
            return GetAmountText() + " " + ProductUtils.GetTranslation(Product.Id);
        }

        public bool PlayExecuteEffect(Vector3 startPos)
        {
            EffectsHelper.PlayDropProduct(ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>(), this.Product, startPos);
            // Always reports that an effect was played.
            return true;
        }

        public ProductRarity GetRarity()
        {
            return Product.Rarity;
        }
	}
}
