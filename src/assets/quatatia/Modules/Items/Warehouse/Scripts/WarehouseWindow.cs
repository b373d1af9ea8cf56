/*
 * Lists warehouse products in a swipe list that the player can narrow by shop category toggles or
 * by a text search. The two filters exclude each other: typing clears the toggles, and choosing a
 * toggle clears the text. RefreshProducts builds the filtered, newest-first sequence and hands it
 * to the content provider, which fills pooled entries through UpdateProduct and ResetProduct.
 * Entries call SellProduct on click; it opens a sell popup, or shows a drag hint while selling is
 * still locked. The window closes itself on context menus, pin clicks and most popups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.DragDrop;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts
{
	public class WarehouseWindow : BaseWindow<WarehouseWindowAction>
	{
	    /// <summary>
	    /// Used both as the hint type and as the localization key for its text; the hint is shown
	    /// in LateInit and hidden in DeInit.
	    /// </summary>
	    private const string HINT_TYPE = "hint_warehouse";

		public GameObject FilterButton;
		public GameObject FilterMenu;
		public Image FilterActiveIcon;
		public InputField SearchInput;
		public Button ClearSearchTextButton;
		public SwipeListConfig ListConfig;
		private SwipeListContentProvider<WarehouseProductViewModel, IUserProduct> _listContentProvider;

		private IProductManager _productManager;
		private IShopManager _shopManager;

		private HashSet<ShopCategory> _filteredCategories = new HashSet<ShopCategory>();
		/// <summary>
		/// Setting SearchInput.text or a toggle's isOn from code fires OnSearchTextChanged or
		/// UpdateFilter; while this is true those handlers skip their own refresh and clearing.
		/// </summary>
		private bool _ignoreFilterChanges = false;

		/// <summary>
		/// Holds the target id for FindWarehouseItem, because JumpToItem takes only a predicate.
		/// </summary>
		private MongoId _idToFind;

		private IUnlockManager _unlockManager;

		private Animator _filterAnimator;

		#region Service Registration
		protected override void registerServices()
		{
			base.registerServices();

			_productManager = _serviceLocator.GetService<IProductManager>();
			_shopManager = _serviceLocator.GetService<IShopManager>();
			_unlockManager = _serviceLocator.GetService<IUnlockManager>();
		}
		#endregion

		private void UpdateProduct(WarehouseProductViewModel comp, IUserProduct data, int index)
		{
			// Only the first entry gets the drag hint, and only while SellItems is locked; this is
			// set before Data because the entry's Refresh reads it.
			comp.ShowTutorialHand = index == 0 && !_unlockManager.IsFeatureUnlocked(UnlockableFeature.SellItems);
			comp.Data = data;
		}

		private void ResetProduct(WarehouseProductViewModel comp, int index)
		{
			comp.Data = null;
		}
		
		protected override void Init()
		{
			base.Init();

			// The ?? keeps an existing provider if Init runs again, so its delegates are not
			// rebuilt.
			_listContentProvider = _listContentProvider ?? new SwipeListContentProvider<WarehouseProductViewModel, IUserProduct>(ListConfig)
			{
				UpdateDelegate = UpdateProduct,
				ResetDelegate = ResetProduct,
			};
			AddSubscribtionForCleanup(_bus.Subscribe<ProductsChangedMessage>(OnProductsChanged));
			// Context menus and pin clicks both close the window through OnHideScreen.
			AddSubscribtionForCleanup(_bus.Subscribe<ShowContextMenuMessage>(OnHideScreen));
			AddSubscribtionForCleanup(_bus.Subscribe<PinClickedMessage>(OnHideScreen));

            AddSubscribtionForCleanup(_bus.Subscribe<ShowPopupMessage>(OnPopupOpened));
			
			RefreshProducts();
			
			ClearSearchTextButton.gameObject.SetActive(!string.IsNullOrEmpty(SearchInput.text));
			_filterAnimator = FilterMenu.GetComponent<Animator>();
			_filterAnimator.Play("Collapsed");
			// Kept in step with the "Collapsed" state, so the first ToggleFilterWindow call
			// expands the menu.
			filterMenuIsActive = false;
		}

		protected override void LateInit()
		{
			base.LateInit();

            _bus.Publish(new ShowHintMessage(this,  new HintConfig(HINT_TYPE, Loca.Get(HINT_TYPE), null, false, HintPriority.Normal)));

			// Runs in LateInit, after Init has filled the list, so the jump has products to
			// search.
			if(_windowAction != null && _windowAction.SearchId != null)
			{
				NavigateToItem(_windowAction.SearchId);
			}
		}

		private void NavigateToItem(MongoId itemId)
		{
			_idToFind = itemId;
			_listContentProvider.JumpToItem(FindWarehouseItem);
		}

		private bool FindWarehouseItem(IUserProduct item)
		{
			return _idToFind == item.ProductId;
		}

		protected override void DeInit()
		{
			// Empties the search text and refreshes before the base teardown.
			ClearSearchFilter();
			base.DeInit();

            _bus.Publish(new HideHintMessage(this, HINT_TYPE));
        }

		public void ClearSearchFilter()
		{
			// Guarded so that OnSearchTextChanged skips its work; the single refresh happens at
			// the end.
			_ignoreFilterChanges = true;
			SearchInput.text = string.Empty;
			_ignoreFilterChanges = false;
			ClearSearchTextButton.gameObject.SetActive(false);
			RefreshProducts();
		}

		#region Public methods ---------------------------

		public void OnSearchTextChanged(string text)
		{
			if(_ignoreFilterChanges) return;
			_ignoreFilterChanges = true;

			ClearSearchTextButton.gameObject.SetActive(!string.IsNullOrEmpty(text));

			// Turning each toggle off fires UpdateFilter, which removes its category from
			// _filteredCategories but returns before refreshing because of the guard, so the
			// refresh below sees an empty category set.
			var filterToggles = FilterMenu.GetComponentsInChildren<Toggle>();
			foreach(var category in filterToggles)
			{
				category.isOn = false;
			}

			RefreshProducts();

			_ignoreFilterChanges = false;
		}

		public void UpdateFilter(CategoryFilter filter)
		{
			// The set is updated before the guard check, so it stays in sync even when toggles are
			// changed from code.
			if(filter.GetComponent<Toggle>().isOn)
			{
				_filteredCategories.Add(filter.Category);
			}
			else
			{
				_filteredCategories.Remove(filter.Category);
			}

			if(_ignoreFilterChanges) return;
			_ignoreFilterChanges = true;

			// Choosing a category clears the search; the guard stops OnSearchTextChanged from
			// resetting the toggles again.
			SearchInput.text = string.Empty;
			ClearSearchTextButton.gameObject.SetActive(false);

			RefreshProducts();

			_ignoreFilterChanges = false;
		}

		/// <summary>
		/// Tracks which animator trigger comes next: Expand when it turns true, Collapse when it
		/// turns false.
		/// </summary>
		private bool filterMenuIsActive = false;
		public void ToggleFilterWindow()
		{
			filterMenuIsActive = !filterMenuIsActive;

			if(filterMenuIsActive)
				_filterAnimator.SetTrigger("Expand");
			else
				_filterAnimator.SetTrigger("Collapse");
			
		}
		
		/// <summary>
		/// Reached through SendMessageUpwards from an entry's OnClick.
		/// </summary>
		public void SellProduct(WarehouseProductViewModel productVM)
		{
			var product = productVM.Data;

			if(_unlockManager.IsFeatureUnlocked(UnlockableFeature.SellItems))
			{
				// The new tag is cleared before the popup opens.
				UpdateNewTag(product);

				// Products whose shop info lists the Animal category get the animal sell popup;
				// all others get the generic one.
				if(product.ProductTemplate.GetExtensionData<ProductShopInfo>().Categories.Contains(ShopCategory.Animal))
				{
					_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(SellAnimalNotification), new NotificationButton[0],
						new SellAnimalNotificationData
						{
							Product = product,
						})));
				}
				else
				{
					_bus.Publish(new ShowPopupMessage(this,
						new NotificationConfig(typeof (SellProductNotification),
							new NotificationButton[0],
							new SellProductNotificationData
							{
								Product = product,
							})));
				}
			}
			else
			{
				EffectsHelper.ShowTutorialDragHand(productVM.transform.position);
			}
		}

		public void OnProductTooltipShown(IUserProduct item)
		{
			// Finds the warehouse product with the same Id that is still marked new; if there is
			// none, the result is null and UpdateNewTag ignores it.
			UpdateNewTag(_productManager.GetWarehouse().GetProducts().FirstOrDefault(each => each.IsNew && each.Id == item.Id));
		}

		private void UpdateNewTag(IUserProduct item)
		{
			if (item != null && item.IsNew)
			{
				_productManager.GetWarehouse().ToggleNew(item, false);

				// Finds the visible entry that holds this same instance and reassigns it so its
				// Refresh hides the new icon; entries that are not shown pick up the change on
				// their next UpdateProduct.
				var componentToUpdate = _listContentProvider.GetComponents()
					.FirstOrDefault(i =>
						{
							if (i.Data != null)
							{
								return i.Data == item;
							}

							return false;
						}
					);

				if (componentToUpdate != null)
				{
					componentToUpdate.Data = item;
				}
			}
		}

		#endregion Public methods

		#region Private methods --------------------------

		private void RefreshProducts()
		{
			// The base list keeps only products with a positive count in the construction or
			// special category.
			var products = _productManager
				.GetWarehouse()
				.GetProducts()
				.Where(e => e.Count > 0)
				.Where(e => e.ProductTemplate.Categories.Contains(ProductCategory.construction) || e.ProductTemplate.Categories.Contains(ProductCategory.special));
				
			if(_filteredCategories.Count > 0)
			{
				// With categories selected, a product stays if its shop categories contain any one
				// of them.
				products = products.Where(e => e.ProductTemplate.GetExtensionData<IShopItem>().Categories.ContainsAny(_filteredCategories));
			}

			if(!String.IsNullOrEmpty(SearchInput.text))
			{
				// Case-insensitive substring match on the translated name; for example, "saw"
				// matches "Sawmill".
				products = products.Where(e => e.ProductTemplate.Translation.ToLower().Contains(SearchInput.text.ToLower()));
			}
			FilterActiveIcon.gameObject.SetActive(_filteredCategories.Count > 0 || !String.IsNullOrEmpty(SearchInput.text));

			// Newest first; products without LastUpdated fall back to a fixed early date, so they
			// sort after dated products.
			products = products.OrderByDescending (p => p.LastUpdated == null ? new DateTime(1970, 1, 1) : p.LastUpdated.DateTime) ;
			_listContentProvider.UpdateData(products);
			// The provider receives the new data first, then the list config rebinds to it so the
			// entries redraw.
			ListConfig.UpdateDataProvider(_listContentProvider);
		}

		#endregion Private methods

		private void OnProductsChanged(ProductsChangedMessage msg)
		{
			RefreshProducts();
		}

		#region close on message callbacks
		private void OnPopupOpened(ShowPopupMessage msg)
		{
		    // Popups of type ShowTextMessage leave the window open; any other popup type closes
		    // it.
		    if (msg.PopupType != typeof (ShowTextMessage))
		    {
                OnCloseClicked();
		    }
		}

		private void OnHideScreen(MessageBase msg)
		{
			OnCloseClicked();
		}
		#endregion
	}
}
