/*
 * Binds the child objects of a swipe list to a content provider. The provider's subset-changed
 * event refills every page object. Its next and previous events and the drag handlers turn the
 * page through the provider, each guarded by the page bounds. UpdatePages maps each child's
 * position to a data page index relative to the provider's current page.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Quatatia.Helper
{
    /// <summary>
    /// The pages of a swipe list: its content's children are page objects that a
    /// <see cref="ISwipeListContentProvider"/> fills. With three or more pages the middle one shows the selected page
    /// and its neighbours the pages before and after it; otherwise the first one shows it. A swipe longer than
    /// <see cref="SwipeThreshold"/> turns the page, unless swiping is off.
    /// </summary>
    public class UpdatableWrapContent : WrappedScrollView
    {
        public float SwipeThreshold = 10f;

        private ISwipeListContentProvider _dataProvider;
        private bool _ownSwipeDisabled;
        private Vector2 _dragStart;

        public ISwipeListContentProvider DataProvider
        {
            get { return _dataProvider; }
            set
            {
                // The old provider is unsubscribed first, so it no longer drives this view, before
                // the new one is hooked up and the pages are refilled at once.
                if (_dataProvider != null)
                {
                    _dataProvider.OnSubsetChanged -= OnProviderChanged;
                    _dataProvider.OnNextPage -= OnNextPageRequested;
                    _dataProvider.OnPrevPage -= OnPrevPageRequested;
                }
                _dataProvider = value;
                if (_dataProvider != null)
                {
                    _dataProvider.OnSubsetChanged += OnProviderChanged;
                    _dataProvider.OnNextPage += OnNextPageRequested;
                    _dataProvider.OnPrevPage += OnPrevPageRequested;
                }
                UpdatePages();
            }
        }

        public bool SwipeEnabled
        {
            // Swiping is off if either this view's own flag or the base class's InputDisable is
            // set.
            get { return !_ownSwipeDisabled && !InputDisable; }
        }

        public void DisableOwnSwipe()
        {
            _ownSwipeDisabled = true;
        }

        public void EnableOwnSwipe()
        {
            _ownSwipeDisabled = false;
        }

        /// <summary>
        /// The page object that shows the selected page.
        /// </summary>
        public GameObject GetCurrentVisiblePage()
        {
            List<GameObject> pages = GetPages();
            if (pages.Count == 0)
            {
                return null;
            }
            // With three or more children this is the second child, otherwise the first, matching
            // the slot that UpdatePages fills with the current page.
            return pages[CurrentSlot(pages.Count)];
        }

        /// <summary>
        /// Has the provider fill every page object for the selected page and its neighbours.
        /// </summary>
        public void UpdatePages()
        {
            if (_dataProvider == null)
            {
                return;
            }
            List<GameObject> pages = GetPages();
            int current = CurrentSlot(pages.Count);
            for (int i = 0; i < pages.Count; i++)
            {
                // With three children and CurrentPageIndex 5, the current slot is 1, so the
                // children get 4, 5 and 6; with two children the slot is 0, giving 5 and 6. At
                // page 0 the first child receives -1, which is passed to the provider as is.
                _dataProvider.UpdatePageContent(pages[i], _dataProvider.CurrentPageIndex + i - current);
            }
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            _dragStart = eventData.position;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            if (!SwipeEnabled || _dataProvider == null)
            {
                return;
            }
            Vector2 swipe = eventData.position - _dragStart;
            // A vertical list negates y, so an upward drag counts as negative like a leftward one.
            // Dragging from x=300 to x=280 gives -20, which passes the default threshold of 10 and
            // turns to the next page unless the last page is shown.
            float distance = horizontal ? swipe.x : -swipe.y;
            if (Mathf.Abs(distance) < SwipeThreshold)
            {
                return;
            }
            if (distance < 0f && _dataProvider.CurrentPageIndex < _dataProvider.PageCount - 1)
            {
                _dataProvider.NextPage();
            }
            else if (distance > 0f && _dataProvider.CurrentPageIndex > 0)
            {
                _dataProvider.PreviousPage();
            }
        }

        private List<GameObject> GetPages()
        {
            var pages = new List<GameObject>();
            // Falls back to this object's own transform when content is unset.
            Transform root = content != null ? content : transform;
            foreach (Transform child in root)
            {
                pages.Add(child.gameObject);
            }
            return pages;
        }

        private static int CurrentSlot(int pageCount)
        {
            // Slot 1 leaves room for a previous-page neighbour before it; with fewer than three
            // children the current page takes slot 0.
            return pageCount >= 3 ? 1 : 0;
        }

        private void OnProviderChanged(object sender, EventArgs e)
        {
            UpdatePages();
        }

        private void OnNextPageRequested(object sender, EventArgs e)
        {
            // The bounds checks here and in OnEndDrag keep the provider from being asked to move
            // past its first or last page.
            if (_dataProvider.CurrentPageIndex < _dataProvider.PageCount - 1)
            {
                _dataProvider.NextPage();
            }
        }

        private void OnPrevPageRequested(object sender, EventArgs e)
        {
            if (_dataProvider.CurrentPageIndex > 0)
            {
                _dataProvider.PreviousPage();
            }
        }
    }
}
