/*
 * Shows a notification with a title, body text and a set of boosted items. The items go into
 * either a paged swipe list or a plain list, depending on how many there are. Init creates both
 * list providers once and wires their per-cell delegates. ProcessData relies on those providers
 * and on each call switches on exactly one of the two layouts, turning the other off. Every cell
 * shows the item's template, or no template when its entry is null.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BoostedItemsNotification : AbstractNotification<BoostedItemsNotificationData>
    {
        public Text Title;
        public Text Text;

        public SwipeListConfig SwipeConfig;
        public Transform SwipeListPager;

        public ListConfig ListConfig;

        private SwipeListContentProvider<ProductViewModel, IBoostedItem> _swipeListProvider;
        private ListProvider<IBoostedItem, ProductViewModel> _listProvider;
        /// <summary>
        /// Holds the item set from the last ProcessData call; the next call replaces it.
        /// </summary>
        private IEnumerable<IBoostedItem> _items;

        protected override void ProcessData(BoostedItemsNotificationData data)
        {
            _items = data.BoostedItems;

            // Title and Text are optional; an unassigned field is skipped and the rest of the data
            // is still applied.
            if (Title != null)
            {
                Title.text = data.Title;
            }

            if (Text != null)
            {
                Text.text = data.Content;
            }

            // Count() walks the sequence. For example, with ItemsPerPage 4, five items use the
            // swipe list and pager, while four items use the plain list.
            if (_items.Count() > SwipeConfig.ItemsPerPage)
            {
                SwipeConfig.gameObject.SetActive(true);
                SwipeListPager.gameObject.SetActive(true);

                // The new data goes into the provider before the provider is handed to the swipe
                // config.
                _swipeListProvider.UpdateData(_items);
                SwipeConfig.UpdateDataProvider(_swipeListProvider);

                ListConfig.LayoutGroup.gameObject.SetActive(false);
            }
            else
            {
                ListConfig.LayoutGroup.gameObject.SetActive(true);

                SwipeConfig.gameObject.SetActive(false);
                SwipeListPager.gameObject.SetActive(false);

                _listProvider.UpdateData(_items);
            }
        }

        protected override void Init()
        {
            base.Init();

            // Both providers are built only when missing, so a repeated Init keeps the existing
            // providers and their delegates.
            if (_swipeListProvider == null)
            {
                _swipeListProvider = new SwipeListContentProvider<ProductViewModel, IBoostedItem>(SwipeConfig)
                {
                    UpdateDelegate = UpdateSwipeItem,
                    ResetDelegate = ResetSwipeItem
                };
            }
            if (_listProvider == null)
            {
                _listProvider = new ListProvider<IBoostedItem, ProductViewModel>(ListConfig)
                {
                    UpdateDelegate = UpdateItem,
                };
            }
        }

        /// <summary>
        /// The swipe list calls this to reset a cell, which clears the template so the cell shows
        /// nothing.
        /// </summary>
        private void ResetSwipeItem(ProductViewModel comp, int index)
        {
            comp.Template = null;
        }

        private void UpdateSwipeItem(ProductViewModel comp, IBoostedItem data, int index)
        {
            comp.Template = data == null ? null : data.ItemTemplate;
        }

        /// <summary>
        /// Plain-list counterpart of UpdateSwipeItem; the plain list gets no index and no reset
        /// delegate.
        /// </summary>
        void UpdateItem(ProductViewModel comp, IBoostedItem data)
        {
            comp.Template = data == null ? null : data.ItemTemplate;
        }
    }
}
