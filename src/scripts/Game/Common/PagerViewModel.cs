/*
 * Binds a paged list provider to a page label and previous/next buttons. UpdateData subscribes to
 * the list's subset-changed event and refreshes the view. The buttons ask the provider to turn
 * pages, and each subset change refreshes the label and which buttons are active.
 */
using System;
using GalsaNia.Core.Helper;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Allows paging
/// </summary>
public class PagerViewModel : MonoBehaviour {

    private IPagedList _data;
    private IPagedListProvider _dataProvider;

    public Text Label;

    public Button PrevPage;
    public Button NextPage;

	public int SelectedIndex { get; set; }

    public string PageLabel { get; set; }

    public bool NextPageEnabled { get; set; }

    public bool PreviousPageEnabled { get; set; }

    public void UpdateData(IPagedListProvider data) {
        UpdateData(data, false);
    }

    public void UpdateData(IPagedListProvider data, bool keepPage) {
        var currentSelected = SelectedIndex;
        SelectedIndex = -1;
        var page = 0;
        // Without keepPage, or when no list was set before, paging restarts at page 0 and
        // SelectedIndex stays -1.
        if (keepPage && _data != null) {
            page = _data.SelectedPageIndex;
        }
        if (_data != null) {
            // Unsubscribing from the old list stops its changes from refreshing this pager after
            // the switch.
            _data.OnSubsetChanged -= _data_OnSubsetChanged;
        }
        _dataProvider = data;
		_data = data.Data;
		_data.OnSubsetChanged += _data_OnSubsetChanged;
		_data.SelectedPageIndex = page;
		refresh();
		if (keepPage) {
		    // The selection is clamped to the new page size; for example, index 7 on a page with 5
		    // items becomes 4.
		    SelectedIndex = currentSelected >= _data.PageItemCount ? _data.PageItemCount - 1 : currentSelected;
		}
    }

    public void OnNextPage() {
        if (_data.HasNextPage) {
            _dataProvider.NextPage();
        }
    }

    public void OnPreviousPage() {
        if (_data.HasPreviousPage) {
            _dataProvider.PreviousPage();
        }
    }

    private void _data_OnSubsetChanged(object sender, EventArgs e) {
        refresh();
    }

    private void refresh() {
        if (Label != null) {
            PageLabel = createPageString();
            Label.text = PageLabel;
        }

        NextPageEnabled = _data.HasNextPage;
        PreviousPageEnabled = _data.HasPreviousPage;

        // Unlike Label, the buttons are used without a null check, so both of them have to be
        // assigned.
        PrevPage.gameObject.SetActive(PreviousPageEnabled);
        NextPage.gameObject.SetActive(NextPageEnabled);
    }

    private string createPageString() {
        // Page numbers are shown 1-based, so index 1 of 5 pages gives "2/5", and a list with no
        // pages gives "0/0".
        return _data.PageCount > 0 ? string.Format("{0}/{1}", _data.SelectedPageIndex + 1, _data.PageCount) : "0/0";
    }

}
