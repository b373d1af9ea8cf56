using System;

namespace GalsaNia.Core.Helper
{
    /// <summary>
    /// A list seen one page at a time.
    /// </summary>
    public interface IPagedList
    {
        /// <summary>
        /// Raised when the selected page or the items change.
        /// </summary>
        event EventHandler OnSubsetChanged;

        int SelectedPageIndex { get; set; }

        int PageCount { get; }

        /// <summary>
        /// How many items the selected page holds.
        /// </summary>
        int PageItemCount { get; }

        bool HasNextPage { get; }

        bool HasPreviousPage { get; }
    }
}
