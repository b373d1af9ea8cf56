/*
 * Follows one swipe list's content provider. Setting DataProvider moves the OnSubsetChanged
 * subscription from the old provider to the new one and redraws at once. Each change of the subset
 * then redraws the buttons and the label. The click handlers only turn the page when there is one
 * to turn to, so a click on a button that is not yet redrawn does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// The page buttons and "page/pages" label of a swipe list; the buttons ask the list to turn the page.
    /// </summary>
    public class SwipeListPager : MonoBehaviour
    {
        public Button PrevButton;

        public Button NextButton;

        public Text Label;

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
                // Also redraws when the provider is set to null, which disables both buttons and
                // shows 0/0.
                Refresh();
            }
        }

        public bool HasNextPage
        {
            // Page indexes start at 0: with 4 pages, next works up to index 2.
            get { return _dataProvider != null && _dataProvider.CurrentPageIndex < _dataProvider.PageCount - 1; }
        }

        public bool HasPreviousPage
        {
            get { return _dataProvider != null && _dataProvider.CurrentPageIndex > 0; }
        }

        public void OnNextClicked()
        {
            if (HasNextPage)
            {
                _dataProvider.JumpToNextPage();
            }
        }

        public void OnPrevClicked()
        {
            if (HasPreviousPage)
            {
                _dataProvider.JumpToPrevPage();
            }
        }

        private void OnSubsetChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            if (PrevButton != null)
            {
                PrevButton.interactable = HasPreviousPage;
            }
            if (NextButton != null)
            {
                NextButton.interactable = HasNextPage;
            }
            if (Label != null)
            {
                // Shown from 1: index 0 of 3 pages reads 1/3.
                Label.text = _dataProvider != null && _dataProvider.PageCount > 0
                    ? string.Format("{0}/{1}", _dataProvider.CurrentPageIndex + 1, _dataProvider.PageCount)
                    : "0/0";
            }
        }
    }
}
