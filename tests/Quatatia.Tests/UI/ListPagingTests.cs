/*
 * Tests the list helpers. PagedList handles page arithmetic and bounds, ListProvider clones the
 * config's template into views and keeps them when the data shrinks, and PagedListProvider shows
 * one page at a time while its PagerViewModel's label and buttons follow the selected page.
 */
using System.Linq;
using GalsaNia.Core.Helper;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.UI
{
    /// <summary>
    /// Lists fill their views from their items through the config's template, and page.
    /// </summary>
    [Collection("Engine loop")]
    public class ListPagingTests
    {
        public class ItemView : MonoBehaviour
        {
            public string Item;
        }

        [Fact]
        public void APagedListTurnsWithinItsPagesOrGoesRoundWhenEndless()
        {
            // Two items per page over 1 to 5 gives the pages {1,2}, {3,4} and {5}.
            var list = new PagedList<int>(2, Enumerable.Range(1, 5));

            Assert.Equal(3, list.PageCount);
            Assert.False(list.HasPreviousPage);
            // Three NextPage calls from page 0 stop at index 2, because the third one is ignored
            // while the list is not endless.
            list.NextPage();
            list.NextPage();
            list.NextPage();
            Assert.Equal(2, list.SelectedPageIndex);
            Assert.Equal(new[] { 5 }, list.GetPageSubset(2));
            Assert.Equal(1, list.PageItemCount);
            Assert.False(list.HasNextPage);

            // An out-of-range index is clamped to the last page, 2.
            list.SelectedPageIndex = 7;
            Assert.Equal(2, list.SelectedPageIndex);

            // Endless lists wrap, so next from the last page goes to 0 and previous from 0 goes
            // back to the last.
            list.isEndlessList = true;
            list.NextPage();
            Assert.Equal(0, list.SelectedPageIndex);
            list.PreviousPage();
            Assert.Equal(2, list.SelectedPageIndex);
        }

        [Fact]
        public void AListProviderMakesOneViewPerItemFromTheTemplateAndReusesThem()
        {
            var config = new GameObject("List").AddComponent<ListConfig>();
            config.Prefab = new GameObject("ItemTemplate");
            config.Prefab.AddComponent<ItemView>();
            var provider = new ListProvider<string, ItemView>(config)
            {
                UpdateWithIndexDelegate = (view, item, index) => view.Item = index + ":" + item
            };

            provider.UpdateData(new[] { "lion", "zebra", "panda" });

            Assert.Equal(new[] { "0:lion", "1:zebra", "2:panda" }, provider.Components.Select(v => v.Item));
            Assert.Equal(3, config.transform.childCount);

            // Shrinking to one item keeps all three views as children. GetComponentsInChildren
            // skips inactive objects by default, so the single match shows the two extra views are
            // deactivated, not destroyed.
            provider.UpdateData(new[] { "tiger" });

            Assert.Equal(3, config.transform.childCount);
            Assert.Equal(new[] { "0:tiger" }, provider.Components.Select(v => v.Item));
            Assert.Single(config.GetComponentsInChildren<ItemView>());
            Object.Destroy(config.gameObject);
        }

        [Fact]
        public void APagedListProviderShowsTheSelectedPageAndItsPagerFollows()
        {
            var config = new GameObject("Paged").AddComponent<PagedListConfig>();
            config.ItemsPerPage = 2;
            config.Prefab = new GameObject("ItemTemplate");
            config.Prefab.AddComponent<ItemView>();
            var pager = new GameObject("Pager").AddComponent<PagerViewModel>();
            pager.Label = new GameObject("Label").AddComponent<Text>();
            pager.PrevPage = new GameObject("Prev").AddComponent<Button>();
            pager.NextPage = new GameObject("Next").AddComponent<Button>();
            config.Pager = pager;
            var provider = new PagedListProvider<string, ItemView>(config)
            {
                UpdateDelegate = (view, item) => view.Item = item,
                ResetDelegate = view => view.Item = null
            };

            // Five items at two per page make three pages. The label reads 1/3, and the previous
            // button is hidden on the first page.
            provider.UpdateData(new[] { "a", "b", "c", "d", "e" });

            Assert.Equal(new[] { "a", "b" }, Shown(config));
            Assert.Equal("1/3", pager.Label.text);
            Assert.False(pager.PrevPage.gameObject.activeSelf);

            pager.OnNextPage();
            pager.OnNextPage();

            Assert.Equal(new[] { "e" }, Shown(config));
            Assert.Equal("3/3", pager.Label.text);
            Assert.False(pager.NextPage.gameObject.activeSelf);
            Assert.True(pager.PrevPage.gameObject.activeSelf);

            // With true as the second argument the new data does not restart at page one. The
            // third page no longer exists with only three items, so the view ends on the last
            // page, 2/2, showing c.
            provider.UpdateData(new[] { "a", "b", "c" }, true);

            Assert.Equal(new[] { "c" }, Shown(config));
            Assert.Equal("2/2", pager.Label.text);
            Object.Destroy(config.gameObject);
        }

        /// <summary>
        /// Only active views count, because GetComponentsInChildren leaves out inactive ones, so
        /// hidden pooled views are not listed.
        /// </summary>
        private static string[] Shown(ListConfig config)
        {
            return config.GetComponentsInChildren<ItemView>().Select(v => v.Item).ToArray();
        }
    }
}
