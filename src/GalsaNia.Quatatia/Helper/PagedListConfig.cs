namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// A list view that shows <see cref="ItemsPerPage"/> items at a time, with a pager to turn the pages.
    /// </summary>
    public class PagedListConfig : ListConfig
    {
        public int ItemsPerPage = 1;

        public PagerViewModel Pager;
    }
}
