/*
 * Holds the layout settings of one paged swipe list and applies them to its wrapper and page
 * children. It passes one data provider to the wrapper, pager and scroll bar, and turns the
 * wrapper's own swipe on or off when a bus message asks.
 */
using Assets.Quatatia.Helper;
using GalsaNia.Core.Helper;
using GalsaNia.Quatatia.Helper.Messages;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    public class SwipeListConfig : ViewModelBehavior
    {
        public bool IsHorizontalScrollView = true;
        public int ItemsPerPage;

        public GameObject Prefab;

        public Vector2 Spacing;

        public Vector2 CellSize;

        public UpdatableWrapContent ContentWrapper;

        public SwipeListPager Pager;

        public SwipeListScrollBar ScrollBar;

        public float SwipeThreshold = 10f;

        /// <summary>
        /// Each direct child must be a RectTransform with a GridLayoutGroup, and this object must
        /// itself be a RectTransform.
        /// </summary>
        public override void OnAwake()
        {
            ContentWrapper.horizontal = IsHorizontalScrollView;
            ContentWrapper.vertical = !IsHorizontalScrollView;
            ContentWrapper.SwipeThreshold = SwipeThreshold;

            RectTransform parentTransform = transform as RectTransform;

            // Every child page takes the parent's full size, so one page fills the view and the
            // grid lays out CellSize cells with Spacing between them.
            foreach (RectTransform child in transform)
            {
                child.sizeDelta = new Vector2(parentTransform.sizeDelta.x, parentTransform.sizeDelta.y);

                GridLayoutGroup gridLayoutGroup = child.gameObject.GetComponent<GridLayoutGroup>();
                gridLayoutGroup.cellSize = CellSize;
                gridLayoutGroup.spacing = Spacing;
            }
        }

        /// <summary>
        /// Repeats the wrapper direction and threshold settings and registers the subscription with
        /// the base class for later cleanup.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            ContentWrapper.horizontal = IsHorizontalScrollView;
            ContentWrapper.vertical = !IsHorizontalScrollView;
            ContentWrapper.SwipeThreshold = SwipeThreshold;

            AddSubscribtionForCleanup(_bus.Subscribe<ChangeSwipeEnabledStateMessage>(OnSwipeEnabledChange));
        }

        private void OnSwipeEnabledChange(ChangeSwipeEnabledStateMessage obj)
        {
            // Lists inactive in the hierarchy ignore the message and keep their swipe state.
            if (gameObject.activeInHierarchy)
            {
                if (!obj.SwipeEnabled)
                {
                    ContentWrapper.DisableOwnSwipe();
                }
                else
                {
                    ContentWrapper.EnableOwnSwipe();
                }
            }
        }

        /// <summary>
        /// Any of the three parts may be unassigned; only the assigned ones receive the provider.
        /// </summary>
        public void UpdateDataProvider(ISwipeListContentProvider data)
        {
            if (ContentWrapper != null)
                ContentWrapper.DataProvider = data;
            if (Pager != null)
                Pager.DataProvider = data;
            if (ScrollBar != null)
                ScrollBar.DataProvider = data;
        }

        /// <summary>
        /// Returns null when no wrapper is assigned.
        /// </summary>
        public GameObject GetCurrentVisiblePage()
        {
            if (ContentWrapper != null)
            {
                return ContentWrapper.GetCurrentVisiblePage();
            }
            return null;
        }
    }
}
