/*
 * Holds a copy of the items and shows one page at a time. Every page change goes through the
 * SelectedPageIndex setter, which clamps the index and raises OnSubsetChanged only when the index
 * moves. NextPage and PreviousPage step through the pages and wrap at the ends when isEndlessList
 * is set. Page contents are computed on demand by skipping and taking from the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Helper
{
    /// <summary>
    /// Items split into pages of <see cref="ItemsPerPage"/>; one page is selected. An endless list goes round from
    /// the last page to the first and back.
    /// </summary>
    public class PagedList<T> : IPagedList, IEnumerable<T>
    {
        private readonly List<T> _items;

        private int _selectedPageIndex;

        public bool isEndlessList;

        public event EventHandler OnSubsetChanged;

        public PagedList(int itemsPerPage, IEnumerable<T> items)
        {
            // A page size below one is raised to one, which keeps the division in PageCount
            // defined.
            ItemsPerPage = Math.Max(1, itemsPerPage);
            _items = items != null ? items.ToList() : new List<T>();
        }

        public int ItemsPerPage { get; private set; }

        public int Count
        {
            get { return _items.Count; }
        }

        public int PageCount
        {
            // This is ceiling division: 7 items at 3 per page gives (7 + 2) / 3 = 3 pages, and no
            // items gives 0 pages.
            get { return (_items.Count + ItemsPerPage - 1) / ItemsPerPage; }
        }

        /// <summary>
        /// The selected page, kept within the pages there are.
        /// </summary>
        public int SelectedPageIndex
        {
            get { return _selectedPageIndex; }
            set
            {
                // With no items, PageCount - 1 is -1 and Max brings the index back to 0. With 3
                // pages, a request for 5 becomes 2.
                int index = Math.Max(0, Math.Min(value, PageCount - 1));
                if (index != _selectedPageIndex)
                {
                    _selectedPageIndex = index;
                    DispatchChange();
                }
            }
        }

        public int PageItemCount
        {
            get { return GetPageSubset(_selectedPageIndex).Count(); }
        }

        public bool HasNextPage
        {
            // A single page never has a next page, even in an endless list, so NextPage does
            // nothing there.
            get { return PageCount > 1 && (isEndlessList || _selectedPageIndex < PageCount - 1); }
        }

        public bool HasPreviousPage
        {
            get { return PageCount > 1 && (isEndlessList || _selectedPageIndex > 0); }
        }

        public IEnumerable<T> SelectedPage
        {
            get { return GetPageSubset(_selectedPageIndex); }
        }

        public void NextPage()
        {
            if (!HasNextPage)
            {
                return;
            }
            SelectPage(_selectedPageIndex + 1 < PageCount ? _selectedPageIndex + 1 : 0);
        }

        public void PreviousPage()
        {
            if (!HasPreviousPage)
            {
                return;
            }
            SelectPage(_selectedPageIndex > 0 ? _selectedPageIndex - 1 : PageCount - 1);
        }

        public void SelectPage(int index)
        {
            SelectedPageIndex = index;
        }

        /// <summary>
        /// The items of the page at <paramref name="index"/>; none for a page out of range.
        /// </summary>
        public IEnumerable<T> GetPageSubset(int index)
        {
            if (index < 0)
            {
                return Enumerable.Empty<T>();
            }
            // Past the end, Skip leaves nothing, so an index that is too large also yields an
            // empty sequence.
            return _items.Skip(index * ItemsPerPage).Take(ItemsPerPage);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void DispatchChange()
        {
            if (OnSubsetChanged != null)
            {
                OnSubsetChanged(this, EventArgs.Empty);
            }
        }
    }
}
