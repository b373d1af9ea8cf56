/*
 * Page navigation (next, previous, jump to an index) over the exposed IPagedList.
 */
namespace GalsaNia.Quatatia.Helper
{
	using GalsaNia.Core.Helper;

	public interface IPagedListProvider
	{
		void NextPage ();

		void PreviousPage ();

		void JumpToPage (int pageIndex);

		IPagedList Data{get;}
	}
}
