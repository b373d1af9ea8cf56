using System;
using System.Collections;
using System.Collections.Generic;


namespace GalsaNia.Quatatia.Helper
{
	using UnityEngine;
	public interface ISwipeListContentProvider 
	{

        void UpdatePageContent(GameObject go, int index);

        /// <summary>
        /// aask for setup/add a new content element.
        /// 
        /// implementation need to call swipelist.SetPageType with Swipelist.PageType.ForwardOnly when youre done
        /// </summary>
        /// <param name="go"></param>
        void AddPageContent(GameObject go);

        void NextPage();

		void PreviousPage();

		void JumpToPage(int index);

        void JumpToNextPage();
        void JumpToPrevPage();

        /// <summary>
        /// CurrentPageIndex can be set directly, besides the navigation methods; PageCount is
        /// read-only.
        /// </summary>
        int CurrentPageIndex { get; set; }
        int PageCount { get; }

		event EventHandler OnSubsetChanged;
		event EventHandler OnJumpedToPage;
        event EventHandler OnNextPage;
        event EventHandler OnPrevPage;
        /// <summary>
        /// Returns a non-generic IEnumerable, so callers must cast each element.
        /// </summary>
        IEnumerable GetSubset (int index);
		
    }
}
