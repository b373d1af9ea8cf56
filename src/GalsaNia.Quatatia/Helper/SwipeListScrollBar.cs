/*
 * Redraws the scroll bar each time its provider is set or reports a changed subset. The
 * subscription moves from the old provider to the new one, so only the current provider's changes
 * reach it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// A scroll bar showing which of a swipe list's pages is selected: its handle is one page long and sits at the page.
    /// </summary>
    public class SwipeListScrollBar : MonoBehaviour
    {
        public Scrollbar Scrollbar;

        private ISwipeListContentProvider _dataProvider;

        public ISwipeListContentProvider DataProvider
        {
            get { return _dataProvider; }
            set
            {
                if (_dataProvider != null)
                {
                    _dataProvider.OnSubsetChanged -= OnSubsetChanged;
                }
                _dataProvider = value;
                if (_dataProvider != null)
                {
                    _dataProvider.OnSubsetChanged += OnSubsetChanged;
                }
                Refresh();
            }
        }

        private void OnSubsetChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            if (Scrollbar == null || _dataProvider == null)
            {
                return;
            }
            int pages = _dataProvider.PageCount;
            // The handle is one page long: 4 pages give a size of 0.25.
            Scrollbar.size = pages > 0 ? 1f / pages : 1f;
            // The page index over the last index: index 2 of pages 0 to 3 gives 2/3. With one page
            // or none the value is 0, and the bar is hidden below.
            Scrollbar.value = pages > 1 ? (float)_dataProvider.CurrentPageIndex / (pages - 1) : 0f;
            Scrollbar.gameObject.SetActive(pages > 1);
        }
    }
}
