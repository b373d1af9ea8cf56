/*
 * Shows the user's convertible product parts from the warehouse as a swipe list, filtered by the
 * shop category of each part's result item and by the rarity toggles, next to a dust balance
 * label. Init builds the list provider, sets the category label and dust text, and subscribes to
 * conversion, product and currency messages. LateInit reads the rarity toggles and picks a hint.
 * RefreshParts is where the list and the per-rarity counts are recomputed; category, rarity and
 * product changes all end there. Clicking a cell opens a detail popup through the message bus, and
 * dust changes play a collect effect toward the dust label.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Crafting;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.ProductParts.Scripts
{
    public class ProductPartsWindow : BaseWindow
    {
        public Text DustAmount;
        public Text CommonText;
        public Text RareText;
        public Text EpicText;
        public Text LegendaryText;
        public Text CurrentFilterText;

        public RarityFilter[] RarityFilters;
        public HintViewModel Hint;

        /// <summary>
        /// Filled only by RefreshRarityFilter from the enabled toggles; while it is empty,
        /// RefreshParts shows no parts at all.
        /// </summary>
        private List<ProductRarity> _activeRarities = new List<ProductRarity>();
        /// <summary>
        /// Starts at All, so the category clause lets every part through until SetCategoryFilter
        /// picks a category.
        /// </summary>
        private ShopCategory _activeCategory = ShopCategory.All;

        public SwipeListConfig PartsList;
        private SwipeListContentProvider<UserPartViewModel, IUserProduct> _partListProvider;

        private IProductManager _products;
        private IProductConverterManager _convertibleManager;
        private IBalanceProvider _balance;
        private ICraftingManager _craftingManager;

        protected override void Init()
        {
            base.Init();
            // The guard keeps the provider and its delegates from being rebuilt if Init runs
            // again.
            if (_partListProvider == null)
            {
                _partListProvider = new SwipeListContentProvider<UserPartViewModel, IUserProduct>(PartsList)
                {
                    UpdateDelegate = UpdatePart,
                    ResetDelegate = ResetPart
                };
            }

            // The key is built from the lower-cased enum name, so All gives "shop_category_all".
            CurrentFilterText.text = Loca.Get("shop_category_" + _activeCategory.ToString().ToLower());
            RefreshDust();

            // Registered for cleanup so the handlers stop with the window; each handler ends in
            // RefreshParts or a dust update.
            AddSubscribtionForCleanup(_bus.Subscribe<ProductConvertedMessage>(OnProductConverted));
            AddSubscribtionForCleanup(_bus.Subscribe<ProductsChangedMessage>(OnProductChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<CurrencyChangedMessage>(OnCurrencyChanged));
        }

        protected override void LateInit()
        {
            base.LateInit();

            // Same query as in RefreshParts, used here only to choose the hint; it ignores the
            // rarity toggles.
            IEnumerable<IUserProduct> parts = _products.GetWarehouse().GetProducts().Where(e => e.Count > 0 && e.ProductTemplate.HasExtensionData<ConvertibleProductExtension>() && (_activeCategory == ShopCategory.All || e.ProductTemplate.GetExtensionData<ConvertibleProductExtension>().ResultTemplate.GetExtensionData<IShopItem>().Categories.Contains(_activeCategory)));
            // Reads the toggle states and fills the list for the first time.
            RefreshRarityFilter();

            // The "no parts" hint is shown when no part matches the current category.
            Hint.Config = new HintConfig("product_parts_window", !parts.Any() ? Loca.Get("product_parts_window_no_parts_hint") : Loca.Get("product_parts_window_hint"));
            Hint.Refresh();
        }

        /// <summary>
        /// Reached from UserPartViewModel.OnClick via SendMessageUpwards by name, so renaming this
        /// method or changing its parameter type breaks cell clicks.
        /// </summary>
        public void PartSelected(IUserProduct part)
        {
            ConvertibleDetailNotificationData notificationData = new ConvertibleDetailNotificationData()
            {
                Product = part
            };

            // The popup is given an empty button array.
            NotificationConfig config = new NotificationConfig(typeof(ConvertibleDetailNotification), new NotificationButton[] {}, notificationData);
            _bus.Publish(new ShowPopupMessage(this, config));
        }

        private void RefreshParts()
        {
            // A part qualifies with a positive count, a ConvertibleProductExtension, and, unless
            // the category is All, a result item whose shop categories contain the active
            // category. The query is lazy and is re-run by each Count below and by the list.
            IEnumerable<IUserProduct> parts = _products.GetWarehouse().GetProducts().Where(e => e.Count > 0 && e.ProductTemplate.HasExtensionData<ConvertibleProductExtension>() && (_activeCategory == ShopCategory.All || e.ProductTemplate.GetExtensionData<ConvertibleProductExtension>().ResultTemplate.GetExtensionData<IShopItem>().Categories.Contains(_activeCategory)));
            // The rarity counts use the category-filtered parts but ignore the rarity toggles, so
            // a label shows how many parts that rarity would add when switched on.
            CommonText.text = $"{Loca.Get($"product_rarity_{ProductRarity.common}")} ({parts.Count(e => e.ProductTemplate.Rarity == ProductRarity.common)})";
            RareText.text = $"{Loca.Get($"product_rarity_{ProductRarity.rare}")} ({parts.Count(e => e.ProductTemplate.Rarity == ProductRarity.rare)})";
            EpicText.text = $"{Loca.Get($"product_rarity_{ProductRarity.epic}")} ({parts.Count(e => e.ProductTemplate.Rarity == ProductRarity.epic)})";
            LegendaryText.text = $"{Loca.Get($"product_rarity_{ProductRarity.legendary}")} ({parts.Count(e => e.ProductTemplate.Rarity == ProductRarity.legendary)})";

            // Keeps only the rarities whose toggles are on.
            IEnumerable<IUserProduct> filteredParts = parts.Where(e => _activeRarities.Contains(e.ProductTemplate.Rarity));
            // Higher rarity first, then parts closest to completion; see ProductPartComparer.
            filteredParts = filteredParts.OrderBy(e => e, new ProductPartComparer());

            // The provider gets the new data first, and then the list is rebound to it.
            _partListProvider.UpdateData(filteredParts);

            PartsList.UpdateDataProvider(_partListProvider);
        }


        /// <summary>
        /// Keeps the current rarity selection and only swaps the category, then recomputes the
        /// counts and the list.
        /// </summary>
        public void SetCategoryFilter(CategoryFilter filter)
        {
            _activeCategory = filter.Category;
            CurrentFilterText.text = Loca.Get("shop_category_" + _activeCategory.ToString().ToLower());
            RefreshParts();
        }

        /// <summary>
        /// Public, so toggles can call it; it rebuilds the active set from scratch on each call.
        /// </summary>
        public void RefreshRarityFilter()
        {
            _activeRarities.Clear();
            foreach (RarityFilter rarityFilter in RarityFilters)
            {
                if (rarityFilter.Enabled)
                {
                    _activeRarities.Add(rarityFilter.Rarity);
                }
            }

            RefreshParts();
        }

        private void RefreshDust()
        {
            // Only used from Init; after that OnCurrencyChanged writes the label directly.
            DustAmount.text = _balance.GetBalance(Currency.Dust).ToString();
        }

        /// <summary>
        /// Fills the service fields that Init, LateInit and RefreshParts depend on.
        /// </summary>
        protected override void registerServices()
        {
            base.registerServices();

            _products = _serviceLocator.GetService<IProductManager>();
            _convertibleManager = _serviceLocator.GetService<IProductConverterManager>();
            _craftingManager = _serviceLocator.GetService<ICraftingManager>();
            _balance = _serviceLocator.GetService<IBalanceProvider>();
        }
        
        private void OnProductConverted(ProductConvertedMessage obj)
        {
            RefreshParts();
        }
        
        private void OnProductChanged(ProductsChangedMessage obj)
        {
            RefreshParts();
        }

        private void OnCurrencyChanged(CurrencyChangedMessage obj)
        {
            if (obj.Currency == Currency.Dust)
            {
                // The effect's amount is the change cast to int, for example From 120 and To 150
                // gives 30, flying from the window to the dust label.
                MoveSpriteVisualEffect moveSpriteEffect = new CollectEffect(IconUtils.GetIcon("icon_currency_dust"), transform.position, DustAmount.transform.position, (int) (obj.To - obj.From));
                _bus.Publish(new EffectMessage(this, moveSpriteEffect));
                // Set from the message instead of querying the balance again.
                DustAmount.text = obj.To.ToString();
            }
        }

        /// <summary>
        /// Swipe-list bind callback; assigning Part makes the cell refresh itself.
        /// </summary>
        private void UpdatePart(UserPartViewModel comp, IUserProduct data, int index)
        {
            comp.Part = data;
        }

        /// <summary>
        /// Swipe-list reset callback; a null Part switches the cell to its empty state.
        /// </summary>
        private void ResetPart(UserPartViewModel comp, int index)
        {
            comp.Part = null;
        }
    }

    /// <summary>
    /// Sorts by rarity, higher enum value first, then by collection progress Count /
    /// RequiredAmount, higher first; for example 3 of 4 (0.75) comes before 5 of 10 (0.5).
    /// </summary>
    public class ProductPartComparer : IComparer<IUserProduct>
    {
        public int Compare(IUserProduct x, IUserProduct y)
        {
            if (x.ProductTemplate.Rarity > y.ProductTemplate.Rarity)
            {
                return -1;
            }

            if (x.ProductTemplate.Rarity < y.ProductTemplate.Rarity)
            {
                return 1;
            }

            // Assumes both products carry the extension, which the window's filter guarantees.
            ConvertibleProductExtension xConversion = x.ProductTemplate.GetExtensionData<ConvertibleProductExtension>();
            ConvertibleProductExtension yConversion = y.ProductTemplate.GetExtensionData<ConvertibleProductExtension>();

            // The float cast avoids integer division, which would turn 3/4 into 0.
            float xProgress = (float) x.Count / xConversion.RequiredAmount;
            float yProgress = (float) y.Count / yConversion.RequiredAmount;

            if (xProgress > yProgress)
            {
                return -1;
            }

            if (xProgress < yProgress)
            {
                return 1;
            }

            return 0;
        }
    }
}
