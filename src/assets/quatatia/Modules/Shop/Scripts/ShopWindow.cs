/*
 * Runs the shop screen, which has three views: the main category buttons in a swipe list, a
 * selected category's subcategories as toggle tabs, and a sorted item list. _hierarchy holds the
 * chosen category path. Items are listed when they carry every category in that path, unless a
 * filter delegate from the window action picks them instead. Opening with a search id, a category
 * list or a filter jumps straight to the matching view; otherwise the root categories are shown.
 * Buying first works out a locked state, then shows one of three popups: a confirmation to extend
 * the buy limit, an unlock-required text, or the buy-amount notification. Init reads services
 * fetched in registerServices and uses the providers built in OnAwake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Quatatia.Modules.Windows;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins.Messages;
using GalsaNia.Quatatia.Modules.Shop.Messages;
using GalsaNia.Quatatia.Modules.Shop.Notifications;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Extension.Commands;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Events;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop.Scripts
{
    public class ShopWindow : BaseWindow<ShopWindowAction>
    {
        /// <summary>
        /// Used both as the hint id and as its localization key; DeInit hides the same hint that
        /// ShowStartHint shows.
        /// </summary>
        private const string HINT_TYPE = "hint_shop";

        public SwipeListConfig ItemListConfig;
        public SwipeListConfig CategoryListConfig;
        public ListConfig CategoryTabsList;
        public Text Title;
        public ShopCrumbs BreadCrumbs;
        /// <summary>
        /// Top-level category buttons. ShowCategories compares a list's reference against this one
        /// to tell the root view from a subcategory view, and Init may change the Decoration
        /// button's SubCategories.
        /// </summary>
        public List<ShopCategoryButton> MainCategories;
        public Button BackButton;

        private ListProvider<ShopCategoryButton, ShopCategoryViewModel> _categoryTabContentProvider;
        private SwipeListContentProvider<ShopItemViewModel, IShopItem> _itemContentProvider;
        private SwipeListContentProvider<ShopCategoryViewModel, ShopCategoryButton> _categoryContentProvider;
        private IShopManager _shop;
        /// <summary>
        /// Result of the last ShowItems: a LINQ query over the shop items, filtered and sorted.
        /// </summary>
        private IEnumerable<IShopItem> _items;
        private IBalanceProvider _balance;
        private IProductManager _productManager;
        private IUserLevelProvider _levelProvider;
        /// <summary>
        /// Selected category path, root first; it is empty at the root view. ShowItems keeps items
        /// containing every entry's category, and OnWindowToggle uses its count to choose between
        /// going back to the root and closing.
        /// </summary>
        private List<ShopCategoryButton> _hierarchy = new List<ShopCategoryButton>();
        /// <summary>
        /// Set by NavigateToItem so FindShopItem can match the target item by reference.
        /// </summary>
        private IShopItem _itemToFind;
        /// <summary>
        /// While non-null, ShowItems ignores _hierarchy; ClearFilter resets it.
        /// </summary>
        private ShopWindowAction.ShopFilter _activeFilter;
        public ToggleGroup CategoryTabsToggleGroup;
        private IPaymentManager _paymentManager;
        private ITaskManager _tasks;
        private IEventManager _events;

        /// <summary>
        /// When false, the next ShowStartHint skips the hint and sets this back to true, so one
        /// suppression covers a single call.
        /// </summary>
        public bool AllowShowNextHint = true;

        /// <summary>
        /// Each provider is created only if it is still null, so a repeated awake keeps the
        /// existing providers and their data.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();

            if (_itemContentProvider == null)
            {
                _itemContentProvider = new SwipeListContentProvider<ShopItemViewModel, IShopItem>(ItemListConfig)
                {
                    UpdateDelegate = UpdateItem,
                    ResetDelegate = ResetItem
                };
            }

            if (_categoryContentProvider == null)
            {
                _categoryContentProvider = new SwipeListContentProvider<ShopCategoryViewModel, ShopCategoryButton>(CategoryListConfig)
                {
                    UpdateDelegate = UpdateCategory,
                    ResetDelegate = ResetCategory
                };
            }

            if (_categoryTabContentProvider == null)
            {
                _categoryTabContentProvider = new ListProvider<ShopCategoryButton, ShopCategoryViewModel>(CategoryTabsList)
                {
                    UpdateDelegate = UpdateCategoryTabsList
                };
            }
        }

        protected override void registerServices()
        {
            base.registerServices();

            _shop = _serviceLocator.GetService<IShopManager>();
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
            _balance = _serviceLocator.GetService<IBalanceProvider>();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _levelProvider = _serviceLocator.GetService<IUserLevelProvider>();
            _tasks = _serviceLocator.GetService<ITaskManager> ();
			_events = _serviceLocator.GetService<IEventManager> ();
        }

        /// <summary>
        /// Syncs the event subcategory into Decoration before the first view is built. A search id
        /// takes priority over categories, and categories take priority over a filter.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            // Only the first current DecoEvent is looked at. MainCategories must contain a
            // Decoration button, because First throws otherwise.
            var eventDeco = _events.CurrentEvents.FirstOrDefault (e => e.Template is DecoEvent);
            if (eventDeco != null)
            {
                var deco = MainCategories.First (e => e.Category == ShopCategory.Decoration);
                var cat = (eventDeco.Template as DecoEvent).ShopCategory;

                if (eventDeco.Active)
                {
                    // The Contains checks keep repeated Init calls from adding the event category
                    // twice, and remove it again once the event is no longer active.
                    if (!deco.SubCategories.Contains(cat))
                    {
                        var decoList = deco.SubCategories.ToList();
                        decoList.Add(cat);
                        deco.SubCategories = decoList.ToArray();
                    }
                }
                else
                {
                    if (deco.SubCategories.Contains(cat))
                    {
                        var decoList = deco.SubCategories.ToList();
                        decoList.Remove(cat);
                        deco.SubCategories = decoList.ToArray();
                    }
                }
            }

            Title.text = Loca.Get("shop_window_title");

            AddSubscribtionForCleanup(_bus.Subscribe<BuyItemMessage>(OnBuyItemMessage));
            // A context menu or a pin click closes the shop through OnHideScreen.
            AddSubscribtionForCleanup(_bus.Subscribe<ShowContextMenuMessage>(OnHideScreen));
            AddSubscribtionForCleanup(_bus.Subscribe<PinClickedMessage>(OnHideScreen));
            AddSubscribtionForCleanup(_bus.Subscribe<ShowPopupMessage>(OnPopupOpened));

            if (_windowAction != null && _windowAction.SearchId != null)
            {
                NavigateToItem(_windowAction.SearchId);
            }
            else if (_windowAction != null && _windowAction.Categories != null)
            {
                NavigateToCategories(_windowAction.Categories);
            }
            else if(_windowAction != null && _windowAction.Filter != null)
            {
                // ClearFilter has to run before the filter is assigned, because it sets
                // _activeFilter to null. It also hides the back button, which is why the button is
                // turned on again below.
                ClearFilter();
                _activeFilter = _windowAction.Filter;
                ShowItems();
                if (BackButton != null)
                {
                    BackButton.gameObject.SetActive(true);
                }
            }
            else
            {
                ClearFilter();
            }

        }

        protected override void LateInit()
        {
            base.LateInit();

            ShowStartHint();
        }

        /// <summary>
        /// Reacts only to a search id or categories; a changed action that carries just a Filter
        /// leaves the current view unchanged.
        /// </summary>
        protected override void OnWindowActionChanged()
        {
            base.OnWindowActionChanged();

            if (_windowAction != null && _windowAction.SearchId != null)
            {
                NavigateToItem(_windowAction.SearchId);
            }
            else if (_windowAction != null && _windowAction.Categories != null)
            {
                NavigateToCategories(_windowAction.Categories);
            }
        }

        /*
         * Once any other popup is shwon, we remove the shop window from the gamefield
         */
        private void OnPopupOpened(ShowPopupMessage msg)
        {
            // ShowTextMessage and BuyItemNotification are exempt because OnBuyItemClicked
            // publishes exactly these kinds, so the buy flow doesn't close the shop.
            if (msg.PopupType != typeof(ShowTextMessage) && msg.PopupType != typeof(BuyItemNotification))
            {
                OnCloseClicked();
            }
        }

        private void OnHideScreen(MessageBase msg)
        {
            OnCloseClicked();
        }

        public void ShowStartHint()
        {
            if (AllowShowNextHint)
            {
                _bus.Publish(new ShowHintMessage(this, new HintConfig(HINT_TYPE, Loca.Get(HINT_TYPE))));
            }
            else
            {
                AllowShowNextHint = true;
            }
        }

        /// <summary>
        /// Inside a category this returns to the root view; at the root it publishes a request to
        /// close the window.
        /// </summary>
        public void OnWindowToggle()
        {
            if (_hierarchy.Count > 0)
            {
                ClearFilter();
            }
            else
            {
                _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Close, WindowMode.ShowOverlay));
            }
        }

        protected override void DeInit()
        {
            base.DeInit();

            _bus.Publish(new HideHintMessage(this, HINT_TYPE));
        }

        /// <summary>
        /// Builds a button for each subcategory, with the parent's category as ParentCategory.
        /// OnCategoryClicked uses that link to replace a sibling instead of going deeper.
        /// </summary>
        void ShowCategoryTabs(ShopCategoryButton CategoryButton, ShopCategory preselectCategory = ShopCategory.All)
        {
            var subcategories = new List<ShopCategoryButton>();
            foreach(var student in CategoryButton.SubCategories)
            {
                subcategories.Add(new ShopCategoryButton
                {
                    Category = student,
                    ParentCategory = CategoryButton.Category
                });
            }
            ShowCategoryTabs(subcategories, preselectCategory);
        }

        /// <summary>
        /// Shows the tabs in place of the category swipe list. A preselected category must be one
        /// of the given buttons, and otherwise the list must be non-empty, because the toggle
        /// lookups use FirstOrDefault without a null check.
        /// </summary>
        void ShowCategoryTabs(IEnumerable<ShopCategoryButton> categoryButtons, ShopCategory preselectCategory = ShopCategory.All)
        {
            CategoryTabsList.gameObject.SetActive(true);
            CategoryListConfig.gameObject.SetActive(false);
            _categoryTabContentProvider.UpdateData(categoryButtons);

            if (BackButton != null)
            {
                BackButton.gameObject.SetActive(true);
            }

            var categories = new List<ShopCategory>();
            foreach (var button in categoryButtons)
            {
                categories.Add(button.Category);
            }
            
            // With a preselected category, that tab's toggle is switched on; without one, the
            // first tab's toggle is.
            if(preselectCategory != ShopCategory.All)
            {
                _categoryTabContentProvider.DataProvider.FirstOrDefault(e => e.Button.Category == preselectCategory).Toggle.isOn = true;
            }
            else
            {
                _categoryTabContentProvider.DataProvider.All(each => each.Toggle.isOn = false);
                _categoryTabContentProvider.DataProvider.FirstOrDefault().Toggle.isOn = true;
            }
        }

        /// <summary>
        /// Resets to the root, then finds the item by id and walks MainCategories in order,
        /// stopping at the first one the item belongs to. For example, an item in {Decoration,
        /// Plants} with Decoration's subcategories [Plants, Fences] ends with _hierarchy
        /// [Decoration, Plants], the Plants tab selected, and the list scrolled to the item. An
        /// unknown id leaves the root view.
        /// </summary>
        private void NavigateToItem(MongoId itemId)
        {
            ClearFilter();
            _itemToFind = _shop.GetItems ().FirstOrDefault (each => each.Id == itemId);
            if(_itemToFind != null)
            {
                foreach( var button in MainCategories)
                {
                    if(_itemToFind.Categories.Contains(button.Category))
                    {
                        if(button.SubCategories != null && button.SubCategories.Any())
                        {
                            _hierarchy.Add(button);
                            var newButton = new ShopCategoryButton();
                            newButton.Category = button.SubCategories.FirstOrDefault(e => _itemToFind.Categories.Contains(e));
                            newButton.ParentCategory = button.Category;
                            // The constructed button's ParentCategory matches the Decoration-style
                            // button just pushed, so OnCategoryClicked keeps that entry and
                            // appends the subcategory after it.
                            OnCategoryClicked(newButton);
                            ShowCategoryTabs(button, newButton.Category);
                        }
                        else
                        {
                            OnCategoryClicked(button);
                        }

                        if (BreadCrumbs != null)
                        {
                            BreadCrumbs.UpdateCrumbs(_hierarchy);
                        }
                        _itemContentProvider.JumpToItem(FindShopItem);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Predicate for JumpToItem: reference equality with the item NavigateToItem is looking
        /// for.
        /// </summary>
        bool FindShopItem(IShopItem item)
        {
            return _itemToFind == item;
        }

        /// <summary>
        /// Takes the first main button whose own category is listed. Failing that, it takes the
        /// first main button that owns a listed category as a subcategory. It then opens that
        /// subcategory as a tab, or the main category if none of its subcategories is listed. With
        /// no match at all, the root view stays.
        /// </summary>
        private void NavigateToCategories(IEnumerable<ShopCategory> categories)
        {
            ClearFilter();
            var category = MainCategories.FirstOrDefault(b => categories.Contains(b.Category));

            if (category == null)
            {
                category = MainCategories.FirstOrDefault(b => categories.Any(c=> b.SubCategories != null && b.SubCategories.Contains(c)));
            }

            if(category != null)
            {
                if(category.SubCategories != null && category.SubCategories.Count() > 0)
                {
                    var hasSubcategory = category.SubCategories.Any(e => categories.Contains(e));
                    if (hasSubcategory)
                    {
                        _hierarchy.Add(category);
                        var newButton = new ShopCategoryButton();
                        newButton.Category = category.SubCategories.FirstOrDefault(e => categories.Contains(e));
                        newButton.ParentCategory = category.Category;
                        OnCategoryClicked(newButton);
                        ShowCategoryTabs(category, newButton.Category);
                    }
                    else
                    {
                        OnCategoryClicked(category);
                    }
                }
                else
                {
                    OnCategoryClicked(category);
                }

                if (BreadCrumbs != null)
                {
                    BreadCrumbs.UpdateCrumbs(_hierarchy);
                }

            }
        }

        /**
         * This gets called by an EventTrigger on the button
         */
        public void OnCategoryClicked(ShopCategoryButton button)
        {
            // Removes the last entry when it isn't this button's parent or when the button has no
            // parent, so sibling tabs replace each other. For example, [Decoration, Plants] plus
            // Fences (parent Decoration) gives [Decoration, Fences], while [Decoration] plus
            // Plants gives [Decoration, Plants]. Only one entry is ever removed here.
            if (_hierarchy.LastOrDefault() != null && (_hierarchy.LastOrDefault().Category != button.ParentCategory || button.ParentCategory == null))
            {
                _hierarchy.Remove(_hierarchy.LastOrDefault());
            }

            _hierarchy.Add(button);

            if (button.SubCategories != null && button.SubCategories.Count() > 0)
            {
                ShowCategories(button.SubCategories, button.Category);
            }
            else
            {
                ShowItems();
            }
        }

        /**
         * This gets called by an EventTrigger on the button
         */
        public void OnBreadCrumbClicked(ShopCategoryButton button)
        {
            if (button.Category == ShopCategory.All)
            {
                ClearFilter();
            }
            else
            {
                var index = _hierarchy.IndexOf(button);
                _hierarchy.RemoveRange(index, _hierarchy.Count - index);
                OnCategoryClicked(button);
            }
        }

        /// <summary>
        /// Root state: no filter, empty path, main categories shown, and the item list hidden.
        /// </summary>
        public void ClearFilter()
        {
            _activeFilter = null;
            _hierarchy.Clear();
            ShowCategories(MainCategories);
        }

        /// <summary>
        /// Only the MainCategories list itself counts as the root. For it, this shows the swipe
        /// list and hides the tabs, the back button and the items. Any other list goes to the tabs,
        /// where the first tab is selected. Either way the crumbs are updated.
        /// </summary>
        void ShowCategories(IEnumerable<ShopCategoryButton> buttons)
        {
            if (buttons == MainCategories)
            {
                _categoryContentProvider.UpdateData(buttons);
                CategoryListConfig.UpdateDataProvider(_categoryContentProvider);
                CategoryListConfig.gameObject.SetActive(true);
                CategoryTabsList.gameObject.SetActive(false);
                if(BackButton != null)
                {
                    BackButton.gameObject.SetActive(false);
                }
            }

            if (BreadCrumbs != null)
            {
                BreadCrumbs.UpdateCrumbs(_hierarchy);
            }

            if (buttons != MainCategories)
            {
                ShowCategoryTabs(buttons);
            }
            else
            {
                HideItems();
            }
        }

        /// <summary>
        /// Wraps plain categories in buttons whose ParentCategory is parentCategory, so hierarchy
        /// handling works for them.
        /// </summary>
        void ShowCategories(IEnumerable<ShopCategory> categories, ShopCategory parentCategory)
        {
            var buttons = new List<ShopCategoryButton>();
            foreach (var c in categories)
            {
                buttons.Add(new ShopCategoryButton
                {
                    Category = c,
                    ParentCategory = parentCategory
                });
            }
            ShowCategories(buttons);
        }

        void HideCategories()
        {
            CategoryListConfig.gameObject.SetActive(false);
        }

        /// <summary>
        /// An empty _hierarchy makes All true for every item, so every shop item is listed. The
        /// comparer depends on the player's level, so the sort order can change when the level
        /// changes. Only the category swipe list is hidden afterwards; the tabs stay visible above
        /// the items.
        /// </summary>
        void ShowItems()
        {
			if (_activeFilter != null) {
				_items = _activeFilter.Invoke (_shop.GetItems());
			} else {
				_items = _shop.GetItems ().Where (item => _hierarchy.All (h => item.Categories.Contains (h.Category)));
			}

            _items = _items.OrderBy(e => e, new ShopItemComparer(_productManager, _levelProvider.Level.Level));
			ItemListConfig.gameObject.SetActive (true);
			_itemContentProvider.UpdateData (_items);
			ItemListConfig.UpdateDataProvider (_itemContentProvider);

			if (BreadCrumbs != null) {
				BreadCrumbs.UpdateCrumbs (_hierarchy);
			}

			HideCategories ();
        }

        void HideItems()
        {

            ItemListConfig.gameObject.SetActive(false);
        }

        /// <summary>
        /// Bus requests proceed only for unlocked items. Direct clicks go through OnBuyItemClicked,
        /// which handles locked states with popups.
        /// </summary>
        void OnBuyItemMessage(BuyItemMessage obj)
        {
            var lockedState = GetLockedState(obj.Item);
            if (lockedState == ShopItemLockedReason.Unlocked)
            {
                OnBuyItemClicked(obj.Item);
            }
        }

        /// <summary>
        /// Clears the New flag first, so even a locked item loses its tag when clicked. MinLevel
        /// and InsufficientBalance fall through to the buy-amount popup, which receives the locked
        /// state.
        /// </summary>
        public void OnBuyItemClicked(IShopItem item)
        {
            UpdateNewTag(item);
            var maxBuyAmount = _balance.GetMaxPossibleBuyAmount(item.Price);

            var lockedState = GetLockedState(item);

            // BuyLimitReached is only returned for Product items, checked as ProductShopInfo, so
            // the cast below relies on that. Only Decoration and EnclosureDeco constructions offer
            // the paid limit extension; other categories get no response.
            if (lockedState == ShopItemLockedReason.BuyLimitReached)
            {
                var userProduct = _productManager.GetWarehouse().GetProduct((string)item.Id);
                var category = userProduct.ProductTemplate.GetExtensionData<IConstructionPlan>().Category;
                if (category == ConstructionCategory.Decoration || category == ConstructionCategory.EnclosureDeco)
                {
                    var request = new ExtendBuyLimitCommand(userProduct);
                    string content = Loca.Get(
                        "popup_extend_buy_limit_content",
                        "amount", (item as ProductShopInfo).BuyLimitIncreaseAmount + ""
                    );
                    request.ShowConfirmationPopup(
                        Loca.Get("popup_extend_buy_limit_title"),
                        content,
                        _ => _paymentManager.ExecuteRequest(request),
                        "icon_" + (string)item.Id
                    );
                }
            }
            else if (lockedState == ShopItemLockedReason.UnlockRequired)
            {
                // Finds the task whose redeem actions unlock this product, so its name can appear
                // in the text. With no such task, the name is empty.
                var task = _tasks.TaskTemplates.FirstOrDefault( e => e.RedeemInfo.Actions.Any( a => a is UnlockProductAction && (MongoId) (a as UnlockProductAction).product_id == (string) item.Id));
                var name = task == null ? string.Empty : Loca.Get ("task_" + (string)task.Id + "_name");
                _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("item_unlock_required_text", "task", name), Loca.Get("item_unlock_required_title"), "icon_attention"));
            }
            else
            {
                var notificationData = new BuyItemNotificationData
                {
                    Title = Loca.Get("buy_item_popup_how_many"),
                    Item = item,
                    MaxBuyAmount = maxBuyAmount,
                    LockedState = GetLockedState(item)
                };

                _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(BuyItemNotification), new NotificationButton[] { }, notificationData))); 
            }
        }

        /// <summary>
        /// Turns the New flag off in the shop, then sets Item again on the cell currently showing
        /// this item on the visible page. Cells on other pages get their data through UpdateItem
        /// when they are shown.
        /// </summary>
        private void UpdateNewTag(IShopItem item)
        {
            if (item.IsNew)
            {
                _shop.ToggleNew(item, false);
                var vm = _itemContentProvider.GetComponentsForCurrentPage().FirstOrDefault(i => i.Item != null && i.Item == item);
                if (vm != null)
                    vm.Item = item;
            }
        }

        public void OnShopTooltipShown(IShopItem item)
        {
            UpdateNewTag(item);
        }

        /// <summary>
        /// Checks run in a fixed order, and the first match wins: MinLevel, UnlockRequired (unless
        /// the warehouse product was manually unlocked), InsufficientBalance, BuyLimitReached, then
        /// Unlocked. For example, a limit of 5 at the current level with BuyCount 5 leaves 0 and
        /// gives BuyLimitReached. With no warehouse product the count is taken as 0.
        /// </summary>
        private ShopItemLockedReason GetLockedState(IShopItem data)
        {
            if (data.MinLevel > _levelProvider.Level.Level)
            {
                return ShopItemLockedReason.MinLevel;
            }
            else if (data.UnlockRequired)
            {
                var product = _productManager.GetWarehouse().GetProduct((string)data.Id);
                if (product == null || !product.ManuallyUnlocked)
                    return ShopItemLockedReason.UnlockRequired;
            }

            if (_balance.GetMaxPossibleBuyAmount(data.Price) == 0)
            {
                return ShopItemLockedReason.InsufficientBalance;
            }

            if (data.Type == ShopItemType.Product)
            {
                var productShopInfo = data as ProductShopInfo;
                var product = _productManager.GetWarehouse().GetProduct((string)productShopInfo.Id);
                var buyCount = product == null ? 0 : product.BuyCount;
                var currentBuyLimit = productShopInfo.GetCurrentBuyLimit(_levelProvider.Level.Level);
                var remainingBuyAmount = currentBuyLimit - buyCount;
                if (remainingBuyAmount <= 0)
                {
                    return ShopItemLockedReason.BuyLimitReached;
                }
            }

            return ShopItemLockedReason.Unlocked;
        }

        /// <summary>
        /// Only MinLevel and UnlockRequired draw a lock; balance and buy-limit states draw as
        /// unlocked. The flag passed for MinLevel is true when the item is within the range
        /// constant above the player: with level 10 and range 3, MinLevel 12 gives true and
        /// MinLevel 15 gives false.
        /// </summary>
        void UpdateItem(ShopItemViewModel vm, IShopItem data, int index)
        {
            vm.Item = data;
            var state = GetLockedState(data);
            if (state == ShopItemLockedReason.MinLevel)
                vm.Lock(state, data.MinLevel <= _levelProvider.Level.Level + Const.Get("unlock_product_level_range"));
            else if (state == ShopItemLockedReason.UnlockRequired)
                vm.Lock(state, false);            
            else
                vm.Unlock();
            
        }

        void ResetItem(ShopItemViewModel vm, int index)
        {
            vm.Item = null;
        }

        void UpdateCategory(ShopCategoryViewModel vm, ShopCategoryButton data, int index)
        {
            vm.SetData(data);
        }

        /// <summary>
        /// Joins each tab's Toggle to the shared group, so the tabs behave as one exclusive choice.
        /// </summary>
        void UpdateCategoryTabsList(ShopCategoryViewModel comp, ShopCategoryButton data)
        {
            comp.GetComponent<Toggle>().group = CategoryTabsToggleGroup;
            comp.SetData(data);
        }

        void ResetCategory(ShopCategoryViewModel vm, int index)
        {
            vm.SetData(null);
        }

        /// <summary>
        /// Restore and Remember only show or hide the GameObject, so the path, filter and lists
        /// stay as they were.
        /// </summary>
        public void Restore()
        {
            gameObject.SetActive(true);
        }

        public void Remember()
        {
            gameObject.SetActive(false);
        }
    }
}
