/*
 * Keeps the items in a PagedList and shows its selected page through an inner ListProvider, which
 * owns the slot views. UpdateData replaces the PagedList, moves the OnSubsetChanged subscription
 * onto the new list, updates the pager and refills the slots. Later page turns only touch the
 * PagedList; its OnSubsetChanged event is what calls Refresh. Refresh pads the page with default
 * items so that every slot gets a call, and the padded slots are reset and hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Fills a paged list view (<see cref="PagedListConfig"/>) with the items of the selected page: the config's
    /// <see cref="PagedListConfig.ItemsPerPage"/> slots are updated with the page's items, the slots left over are
    /// reset and hidden. Turning the page (here or through the config's pager) refills the slots.
    /// </summary>
    public class PagedListProvider<TData, TComp> : IPagedListProvider where TComp : Component
    {
        public delegate void UpdateViewModel(TComp comp, TData data);

        public delegate void ResetViewModel(TComp comp);

        public UpdateViewModel UpdateDelegate;

        public ResetViewModel ResetDelegate;

        private readonly PagedListConfig _config;

        private readonly ListProvider<TData, TComp> _slots;

        /// <summary>
        /// Starts with a list so that the first UpdateData has one to read the page index from and
        /// to unsubscribe from.
        /// </summary>
        private PagedList<TData> _pagedList = new PagedList<TData>(1, null);

        public PagedListProvider(PagedListConfig config)
        {
            _config = config;
            _slots = new ListProvider<TData, TComp>(config);
        }

        public IPagedList Data
        {
            get { return _pagedList; }
        }

        public TComp[] Components
        {
            get { return _slots.Components; }
        }

        public void UpdateData(IEnumerable<TData> data, bool keepPage = false)
        {
            // Read before the list is replaced, because the new list knows nothing of the old
            // selection.
            int page = keepPage ? _pagedList.SelectedPageIndex : 0;
            // Unsubscribing from the list that is dropped keeps its events from refreshing these
            // slots later.
            _pagedList.OnSubsetChanged -= OnSubsetChanged;
            _pagedList = new PagedList<TData>(_config != null ? _config.ItemsPerPage : 1, data);
            _pagedList.SelectedPageIndex = page;
            _pagedList.OnSubsetChanged += OnSubsetChanged;
            if (_config != null && _config.Pager != null)
            {
                _config.Pager.UpdateData(this, keepPage);
            }
            Refresh();
        }

        public void NextPage()
        {
            _pagedList.NextPage();
        }

        public void PreviousPage()
        {
            _pagedList.PreviousPage();
        }

        public void JumpToPage(int pageIndex)
        {
            _pagedList.SelectPage(pageIndex);
        }

        private void OnSubsetChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            List<TData> page = _pagedList.SelectedPage.ToList();
            // At least ItemsPerPage slots. With 3 per page and a last page of 1 item, items
            // becomes [item, default, default], so ResetDelegate runs on the two spare slots.
            int slots = Math.Max(page.Count, _config != null ? _config.ItemsPerPage : 1);
            var items = new List<TData>(page);
            while (items.Count < slots)
            {
                items.Add(default(TData));
            }
            // Set again on each refresh so it captures this page's count; an index below that
            // count is a real item, and a higher one is padding.
            _slots.UpdateWithIndexDelegate = (comp, data, index) =>
            {
                if (index < page.Count)
                {
                    if (UpdateDelegate != null)
                    {
                        UpdateDelegate(comp, data);
                    }
                }
                else
                {
                    if (ResetDelegate != null)
                    {
                        ResetDelegate(comp);
                    }
                    // Runs after ListProvider has activated the view, so a padded slot ends up
                    // hidden.
                    comp.gameObject.SetActive(false);
                }
            };
            _slots.UpdateData(items);
        }
    }
}
