/*
 * Shows one warehouse product in a list entry (image, count, new marker and extra product views)
 * and lets the player drag it. Assigning Data passes the product to the tooltip trigger and
 * redraws the entry; assigning null hides it. A click either runs a special product's own effect
 * or sends "SellProduct" up the hierarchy to the window. While ShowTutorialHand is set, a
 * repeating invoke shows a drag hint every 5 seconds; Refresh and DeInit cancel it. The drag
 * control is built from the shop item that matches the product id.
 */
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Items.Products.DragDrop;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products.ToolTip;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts
{
	public class WarehouseProductViewModel : ViewModelBehavior, IDragObjectDataProvider
	{
		/// <summary>
		/// Read only inside Refresh, so it must be set before Data is assigned for a change to take
		/// effect.
		/// </summary>
		public bool ShowTutorialHand { get; set; }
		public ProductImage ProductImage;
		public Text Count;
		public Image NewIcon;
		public UserProductToolTipTrigger ToolTipTrigger;

		public BaseUserProductView[] UserProductViews;

		private IUserProduct _data;
		private IShopManager _shopManager;
		private ProductShopInfoHandler _productShopInfoHandler;

		#region Service Registration
		protected override void registerServices()
		{
			base.registerServices();
			_shopManager = _serviceLocator.GetService<IShopManager>();
			_productShopInfoHandler = _serviceLocator.GetService<ProductShopInfoHandler>();
		}
		#endregion

		public IUserProduct Data
		{
			get { return _data; }
			set
			{
				_data = value;
				ToolTipTrigger.Product = value;
				// Runs on every assignment, even of the same instance, so reassigning the current
				// product redraws the entry.
				Refresh();
			}
		}

		public void OnClick()
		{
			if(Data != null)
			{
				ISpecialProductInfo specialProduct;

				// Products with ISpecialProductInfo handle their own effect and are never sold by
				// a click; MayDrag also blocks dragging them.
				if(Data.ProductTemplate.HasExtensionData(out specialProduct))
				{
					specialProduct.HandleEffect();
				}
				else
				{
					// Send message to the warehouse window to handle the sell
					SendMessageUpwards("SellProduct", this);
				}
			}
		}

		private void UpdateNewIcon()
		{
			if (_data.IsNew)
			{
				NewIcon.gameObject.SetActive(true);
			}
			else NewIcon.gameObject.SetActive(false);
		}

		private void Refresh()
		{
			// Cancelled first so that repeated refreshes never stack several repeating invokes.
			CancelInvoke("OnInvokeTutorialHand");

			if(Data == null)
			{
				// A null product deactivates the whole entry, which is how the list hides unused
				// entries.
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);

				ProductImage.Product = Data.ProductTemplate;
				// For example, a Count of 3 shows as "3x".
				Count.text = Data.Count + "x";
				UpdateNewIcon();

				foreach (var view in UserProductViews)
				{
					view.Product = Data;
				}

				if(ShowTutorialHand && gameObject.activeInHierarchy)
				{
					// The first hint comes after 5 seconds and then repeats every 5 seconds, but
					// only if the entry is active in the hierarchy at refresh time.
					InvokeRepeating("OnInvokeTutorialHand", 5, 5);
				}
			}
		}

		private void OnInvokeTutorialHand() 
		{
			if (Data != null)
			{
				EffectsHelper.ShowTutorialDragHand(transform.position);
			}
		}

		#region IDragObjectDataProvider

		/// <summary>
		/// Sprite and DragSource assume Data is set; MayDrag returns false for a null product.
		/// </summary>
		public Sprite Sprite { get { return Data.ProductTemplate.GetProductImageSprite(); } }

		public object DragSource { get { return Data; } }

		public Transform DragObjectPosition { get { return gameObject.transform; } }

		public bool MayDrag
		{
			get { return Data != null && !Data.ProductTemplate.HasExtensionData<ISpecialProductInfo>(); }
		}

		public DragDropControle DragControle
		{
			get
			{
				var controle = _productShopInfoHandler.GetConstructionControle(
					_shopManager.GetItem(Data.ProductId),
					this,
					false, 
					Data);

				// When the handler returns a construction control for the shop item, it is wrapped
				// in a DragProductControl; otherwise a plain DragDropControle is used.
				return controle != null
					? new DragProductControl(this, controle)
					: new DragDropControle(this);
			}
		}

		public string DragObjectEffectDescription { get { return null; } }

		public DragCursorType DragCursorType { get { return DragCursorType.Default; } }

		#endregion

		protected override void DeInit()
		{
			base.DeInit();
			// Stops the repeating hint so it does not fire after teardown.
			CancelInvoke("OnInvokeTutorialHand");
		}
	}
}
