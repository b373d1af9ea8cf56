/*
 * Tests SwipeListContentProvider using a hand-built list of three page slots under a
 * SwipeListConfig, two items per page, a wrap-content component that receives drags, and a pager
 * label. Slot 1 shows the current page, and slots 0 and 2 show its neighbours. Swipes are
 * simulated by a begin-drag and end-drag pair, and ChangeSwipeEnabledStateMessage on the bus turns
 * swiping off and on.
 */
using System;
using System.Linq;
using Assets.Quatatia.Helper;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Helper.Messages;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.UI
{
    /// <summary>
    /// A swipe list shows the selected page in its middle page object and the neighbouring pages beside it;
    /// the pager and swipes turn the page, unless swiping is turned off.
    /// </summary>
    [Collection("Engine loop")]
    public class SwipeListTests : IDisposable
    {
        public class ItemView : MonoBehaviour
        {
            public string Item;
        }

        private readonly IMessageBus _bus;
        private readonly SwipeListConfig _config;
        private readonly SwipeListPager _pager;
        private readonly UpdatableWrapContent _wrapper;
        private readonly SwipeListContentProvider<ItemView, string> _provider;

        public SwipeListTests()
        {
            var locator = new ServiceManager();
            ServiceLocator.Instance = locator;
            locator.RegisterSingleton<IMessageBus, MessageBus>();
            _bus = locator.GetService<IMessageBus>();

            // The list stays inactive while its parts are assembled. Unity runs Awake on
            // components added to an inactive object only once it is activated below, after the
            // config's fields are set.
            var list = new GameObject("List");
            list.SetActive(false);
            list.AddComponent<RectTransform>();
            for (int i = 0; i < 3; i++)
            {
                var page = new GameObject("Page" + i);
                page.AddComponent<RectTransform>();
                page.AddComponent<GridLayoutGroup>();
                page.transform.SetParent(list.transform);
            }
            _config = list.AddComponent<SwipeListConfig>();
            _config.ItemsPerPage = 2;
            _config.Prefab = new GameObject("ItemTemplate");
            _config.Prefab.AddComponent<ItemView>();
            _wrapper = new GameObject("Wrapper").AddComponent<UpdatableWrapContent>();
            _wrapper.content = (RectTransform)list.transform;
            _config.ContentWrapper = _wrapper;
            _pager = new GameObject("Pager").AddComponent<SwipeListPager>();
            _pager.Label = new GameObject("Label").AddComponent<Text>();
            _config.Pager = _pager;
            list.SetActive(true);

            _provider = new SwipeListContentProvider<ItemView, string>(_config)
            {
                UpdateDelegate = (view, item, index) => view.Item = item,
                ResetDelegate = (view, index) => view.Item = null
            };
            // Five items at two per page make three pages: a b, c d and e.
            _provider.UpdateData(new[] { "a", "b", "c", "d", "e" });
            _config.UpdateDataProvider(_provider);
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(_config.gameObject);
            PlayerLoop.Step();
            ServiceLocator.Instance = null;
        }

        /// <summary>
        /// Reads the items of a slot's views; inactive views are left out because
        /// GetComponentsInChildren skips them by default.
        /// </summary>
        private string[] Page(int slot)
        {
            return _config.transform.GetChild(slot).GetComponentsInChildren<ItemView>().Select(v => v.Item).ToArray();
        }

        private void Swipe(float dx)
        {
            // A drag from x 500 to 500 plus dx, so a negative dx is a swipe to the left.
            var drag = new PointerEventData(null) { position = new Vector2(500f, 300f) };
            _wrapper.OnBeginDrag(drag);
            drag.position = new Vector2(500f + dx, 300f);
            _wrapper.OnEndDrag(drag);
        }

        [Fact]
        public void ThePagerTurnsThePageAndTheNeighboursFollow()
        {
            Assert.Equal(new[] { "a", "b" }, Page(1));
            Assert.Equal(new[] { "c", "d" }, Page(2));
            // On the first page there is no previous page, so slot 0 is hidden.
            Assert.False(_config.transform.GetChild(0).gameObject.activeSelf);
            Assert.Equal("1/3", _pager.Label.text);

            _pager.OnNextClicked();

            Assert.Equal(new[] { "a", "b" }, Page(0));
            Assert.Equal(new[] { "c", "d" }, Page(1));
            // The last page has one item. The second view stays active, with its Item cleared to
            // null by the reset delegate.
            Assert.Equal(new[] { "e", null }, Page(2));
            Assert.Equal("2/3", _pager.Label.text);
            // The middle slot is reported as the visible page.
            Assert.Same(_config.transform.GetChild(1).gameObject, _config.GetCurrentVisiblePage());
        }

        [Fact]
        public void ASwipeTurnsThePageUnlessSwipingIsOff()
        {
            // A 100-pixel swipe to the left turns to the next page, index 1.
            Swipe(-100f);
            Assert.Equal(1, _provider.CurrentPageIndex);

            // A 5-pixel drag is too short to turn the page.
            Swipe(5f);
            Assert.Equal(1, _provider.CurrentPageIndex);

            // While swiping is off, the same left swipe leaves the page at 1. Once swiping is back
            // on, a right swipe returns to page 0.
            _bus.Publish(new ChangeSwipeEnabledStateMessage(this, false));
            Swipe(-100f);
            Assert.Equal(1, _provider.CurrentPageIndex);

            _bus.Publish(new ChangeSwipeEnabledStateMessage(this, true));
            Swipe(100f);
            Assert.Equal(0, _provider.CurrentPageIndex);
        }
    }
}
