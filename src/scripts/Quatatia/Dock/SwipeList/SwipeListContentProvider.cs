/*
 * Splits a data sequence into pages of ItemsPerPage items and fills page GameObjects with
 * components showing them. UpdateData must run first, since paging calls and CurrentPageIndex use
 * the paged list it creates. Each page object is given ItemsPerPage component slots on first use,
 * reusing child components and instantiating the prefab for the rest. Filling a page calls
 * UpdateDelegate for slots with data and ResetDelegate for the others, and page moves raise
 * OnSubsetChanged for listeners such as the nav bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Helper;
using GalsaNia.Quatatia.Helper.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    public class SwipeListContentProvider<Comp, Type> :
        ISwipeListContentProvider
        where Comp : Component
    {
        public delegate void AddViewModel(Comp comp, int index);

        public delegate void ResetViewModel(Comp comp, int index);

        public delegate void UpdateViewModel(Comp comp, Type data, int index);

        public UpdateViewModel UpdateDelegate;
        public ResetViewModel ResetDelegate;
        public AddViewModel AddDelegate;
        public delegate bool FindData(Type data);

        private event EventHandler OnSubsetChangedInvoker;
        private event EventHandler OnPrevPageInvoker;
        private event EventHandler OnNextPageInvoker;

        private event EventHandler OnJumpedToPageInvoker;

        private PagedList<Type> _pagedList;

        /// <summary>
        /// Maps each page GameObject to its fixed slot array, so a recycled page keeps its
        /// components.
        /// </summary>
        private readonly Dictionary<GameObject, Comp[]> _pages;

        private readonly SwipeListConfig _config;

        public SwipeListContentProvider(SwipeListConfig config)
        {
            _config = config;
            // Three is an initial capacity only; more pages can be added.
            _pages = new Dictionary<GameObject, Comp[]>(3);
        }

        /// <summary>
        /// Setting the index changes the selection without raising OnSubsetChanged.
        /// </summary>
        public int CurrentPageIndex
        {
            get { return _pagedList.SelectedPageIndex; }
            set { _pagedList.SelectedPageIndex = value; }
        }

        public int PageCount
        {
            get { return _pagedList.PageCount; }
        }

        public event EventHandler OnSubsetChanged
        {
            add { OnSubsetChangedInvoker += value; }
            remove { OnSubsetChangedInvoker -= value; }
        }

        public event EventHandler OnPrevPage
        {
            add { OnPrevPageInvoker += value; }
            remove { OnPrevPageInvoker -= value; }
        }

        public event EventHandler OnNextPage
        {
            add { OnNextPageInvoker += value; }
            remove { OnNextPageInvoker -= value; }
        }

        public event EventHandler OnJumpedToPage
        {
            add { OnJumpedToPageInvoker += value; }
            remove { OnJumpedToPageInvoker -= value; }
        }



        /// <summary>
        /// Replaces the whole paged list and raises OnSubsetChanged.
        /// </summary>
        public void UpdateData(IEnumerable<Type> data)
        {
            _pagedList = new PagedList<Type>(_config.ItemsPerPage, data);
            _pagedList.isEndlessList = false;

            DispatchChangeEvent();
        }

        public void NextPage()
        {
            _pagedList.NextPage();
            DispatchChangeEvent();
        }

        public void PreviousPage()
        {
            _pagedList.PreviousPage();
            DispatchChangeEvent();
        }

        /// <summary>
        /// Moves nothing itself; it only raises OnNextPage so a listener can animate and page.
        /// JumpToPrevPage works the same way.
        /// </summary>
        public void JumpToNextPage()
        {
            if (OnNextPageInvoker != null)
            {
                OnNextPageInvoker(this, EventArgs.Empty);
            }
        }

        public void JumpToPrevPage()
        {
            if (OnPrevPageInvoker != null)
            {
                OnPrevPageInvoker(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// OnJumpedToPage is raised before OnSubsetChanged, so its listeners see the new selection
        /// first.
        /// </summary>
        public void JumpToPage(int index)
        {
            _pagedList.SelectPage(index);
            if (OnJumpedToPageInvoker != null)
            {
                OnJumpedToPageInvoker(this, EventArgs.Empty);
            }
            DispatchChangeEvent();
        }

        /// <summary>
        /// Scans all items in order; with ItemsPerPage 6, a match at index 13 jumps to page 13/6 =
        /// 2.
        /// </summary>
        public Type JumpToItem(FindData find)
        {
            Type item = default(Type);

            //find index of first element that matches condition find
            int index = 0;
            foreach (Type i in _pagedList)
            {
                if (find(i))
                {
                    item = i;
                    break;
                }
                index++;
            }

            // When nothing matches, item keeps its default; for a reference Type that skips the
            // jump and returns null.
            if (item != null)
            {
                //find page where the index of the item is
                int pageIndex = index/_pagedList.ItemsPerPage;

                //jump to this page
                JumpToPage(pageIndex);
            }

            return item;
        }

        /// <summary>
        /// Shows and fills go with page index, or hides it when the index is before the first or
        /// after the last page.
        /// </summary>
        public void UpdatePageContent(GameObject go, int index)
        {
            // With no pages, go's active state is left as is and page 0 is filled.
            if (PageCount == 0)
            {
                index = 0;
            }
            else
            {
                if (index < 0)
                {
                    go.SetActive(false);
                    return;
                }

                if (index > PageCount - 1 && PageCount != 0)
                {
                    go.SetActive(false);
                    return;
                }
                go.SetActive(true);
            }

            if (!_pages.ContainsKey(go))
            {
                AddPageContent(go);
            }

            Type[] subSet = _pagedList.GetPageSubset(index).ToArray();

            // With ItemsPerPage 6 and 4 items on the last page, slots 0 to 3 get UpdateDelegate
            // and slots 4 and 5 get ResetDelegate.
            for (int i = 0; i < _pages[go].Length; i++)
            {
                if (i < subSet.Length)
                {
                    if (UpdateDelegate != null)
                        UpdateDelegate(_pages[go][i], subSet[i], i);
                }
                else
                {
                    if (ResetDelegate != null)
                        ResetDelegate(_pages[go][i], i);
                }
            }

            //force rebuild after new assignment
            LayoutRebuilder.MarkLayoutForRebuild(go.transform as RectTransform);
        }

        /// <summary>
        /// Does nothing for a page that already has slots.
        /// </summary>
        public void AddPageContent(GameObject go)
        {
            if (!_pages.ContainsKey(go))
            {
                _pages.Add(go, new Comp[_config.ItemsPerPage]);

                // Includes inactive children, so hidden items from an earlier fill are reused
                // before new ones are instantiated; children beyond ItemsPerPage are left alone.
                Comp[] prefabs = go.GetComponentsInChildren<Comp>(true);

                for (int j = 0; j < _config.ItemsPerPage; j++)
                {
                    //Search for prefab comp pool
                    GameObject gameObject;

                    if (prefabs.Length > j)
                    {
                        gameObject = prefabs[j].gameObject;
                    }
                    else
                    {
                        //Create a new one if none was found
                        gameObject = GameObject.Instantiate(_config.Prefab, go.transform, false);
                    }

                    //Get component
                    Comp comp = gameObject.GetComponent<Comp>();
                    // The prefab's root must carry Comp, otherwise this slot holds null.
                    _pages[go][j] = comp;

                    if (AddDelegate != null)
                        AddDelegate(comp, j);
                }
            }
        }


        /// <summary>
        /// The untyped interface member always throws; callers must use the typed GetSubset.
        /// </summary>
        [Obsolete("Use GetSubset<T>(int index) Instead.")]
        IEnumerable ISwipeListContentProvider.GetSubset(int index)
        {
            throw new NotImplementedException("Use GetSubset<T>(int index) Instead.");
        }

        public IEnumerable<Type> GetSubset(int index)
        {
            return _pagedList.GetPageSubset(index);
        }

        /// <summary>
        /// Flattens the slots of all known pages, in dictionary order.
        /// </summary>
        public List<Comp> GetComponents()
        {
            List<Comp> list = new List<Comp>();

            foreach (Comp[] comps in _pages.Values)
            {
                list.AddRange(comps);
            }
            return list;
        }

        /// <summary>
        /// Returns an empty array when no page is visible or the visible page has no slots yet.
        /// </summary>
        public Comp[] GetComponentsForCurrentPage()
        {
            GameObject currentPage = _config.GetCurrentVisiblePage();
            if (currentPage != null && _pages.ContainsKey(currentPage))
            {
                return _pages[currentPage];
            }
            return new List<Comp>().ToArray();
        }

        private void DispatchChangeEvent()
        {
            if (OnSubsetChangedInvoker != null)
            {
                OnSubsetChangedInvoker(this, EventArgs.Empty);
            }
        }
    }
}
