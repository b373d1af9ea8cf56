/*
 * Drives the visitor info popup: a bar and text showing popularity progress toward the next level,
 * and a swipe list of the desires currently assigned to visitors, one row per desire template.
 * registerServices stores the popularity and desire managers that Init then uses, so it must run
 * first. Init subscribes to popularity and desire changes so both parts redraw while the popup is
 * open. Clicking a desire remembers it, closes the popup and shows a text message whose shop
 * button later reads that remembered desire; the info button closes the popup and opens the
 * visitors tip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Quatatia.Modules.Visitors.Scripts;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Popularity;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Visitors.Desires;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Visitors.Scripts
{
    public class VisitorInfoNotification : AbstractNotification<StandardNotificationData>
    {
        public Text Content;
        public ProgressBar VisitorPopularityBar;
        public Text PopularityInfoText;
        public Text VisitorPopularityBarText;
        public SwipeListConfig VisitorDesireList;
        public HintViewModel Hint;


        /// <summary>
        /// Created once in Init and kept, so a later Init reuses the same provider instead of
        /// building another.
        /// </summary>
        private SwipeListContentProvider<VisitorDesireViewModel, List<VOVisitorDesire>> _visitorDesireContentProvider;

        private IPopularityManager _popularityManager;
        private IVisitorDesireManager _desireManager;

        /// <summary>
        /// Set by DesireClicked and read later by OnOpenShop when the shop button of the published
        /// message is pressed.
        /// </summary>
        private VOVisitorDesire _clickedDesire;

        /// <summary>
        /// The notification data is not used; all content comes from the managers.
        /// </summary>
        protected override void ProcessData(StandardNotificationData data)
        {
        }

        protected override void registerServices()
        {
            base.registerServices();
            _popularityManager = _serviceLocator.GetService<IPopularityManager>();
            _desireManager = _serviceLocator.GetService<IVisitorDesireManager>();
        }

        protected override void Init()
        {
            base.Init();

            AddSubscribtionForCleanup(_bus.Subscribe<PopularityChangedMessage>(OnPopularityChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<VisitorDesiresChangedMessage>(OnVisitorDesiresChanged));

            UpdateLevel(_popularityManager.PopularityLevel);

            if (_visitorDesireContentProvider == null)
            {
                _visitorDesireContentProvider = new SwipeListContentProvider<VisitorDesireViewModel, List<VOVisitorDesire>>(VisitorDesireList)
                {
                    UpdateDelegate = UpdateVisitorDesire,
                    ResetDelegate = ResetVisitorDesire
                };
            }

            // The provider must already exist here, since RefreshVisitorDesires hands the grouped
            // data to it.
            RefreshVisitorDesires();
        }

        protected override void LateInit()
        {
            base.LateInit();
            Hint.Config = new HintConfig("popup_visitor_info", Loca.Get("popup_visitor_info_hint"), null);
            Hint.Refresh();
        }

        private void OnVisitorDesiresChanged(VisitorDesiresChangedMessage obj)
        {
            RefreshVisitorDesires();
        }

        private void RefreshVisitorDesires()
        {
            var assignedDesires = _desireManager.GetAssignedDesires();

            // group by template
            var groupedByTemplate = assignedDesires.GroupBy(desire => desire.Template, (desire) => desire);
            // create list of lists
            var groupedDesires = new List<List<VOVisitorDesire>>();
            foreach (var list in groupedByTemplate)
            {
                groupedDesires.Add(list.ToList());
            }

            // show in UI
            _visitorDesireContentProvider.UpdateData(groupedDesires.OrderByDescending(each => each.Count));
            VisitorDesireList.UpdateDataProvider(_visitorDesireContentProvider);
        }

        /// <summary>
        /// Clears the row's desires when the swipe list releases the row, so a reused row shows no
        /// stale group.
        /// </summary>
        private void ResetVisitorDesire(VisitorDesireViewModel comp, int index)
        {
            comp.Desires = null;
        }

        private void UpdateVisitorDesire(VisitorDesireViewModel comp, List<VOVisitorDesire> data, int index)
        {
            comp.Desires = data;
        }

        private void OnPopularityChanged(PopularityChangedMessage msg)
        {
            UpdateLevel(msg.PopularityInfo);
        }

        private void UpdateLevel(IPopularityLevel level)
        {
            if (VisitorPopularityBar != null)
            {
                // Both bar values are taken relative to the start of the current level: with level
                // bounds 100 and 250 and popularity 180, the bar gets maximum 150 and current 80.
                VisitorPopularityBar.MaxAmount = level.NextLevelPopularity - level.CurrentLevelPopularity;
                VisitorPopularityBar.CurrentAmount = level.Popularity - level.CurrentLevelPopularity;
            }

            if (VisitorPopularityBarText != null)
            {
                VisitorPopularityBarText.text = level.CurrentLevel + string.Empty;
            }

            // Without a bar, the remaining popularity is computed directly as next-level threshold
            // minus popularity, 70 in the example above.
            PopularityInfoText.text = Loca.Get("popup_visitor_info_popularity_info", "popularityLeft",
                VisitorPopularityBar != null
                    ? (VisitorPopularityBar.MaxAmount - VisitorPopularityBar.CurrentAmount).ToString()
                    : (level.NextLevelPopularity - level.Popularity).ToString());
        }

        public void DesireClicked(VOVisitorDesire desire)
        {
            _clickedDesire = desire;
            Close();
            // The text key is built from the lowercased desire type name, so each desire type
            // needs its own popup_need_..._text entry.
            _bus.Publish(new ShowTextMessage(this,
                            Loca.Get("popup_need_" + desire.Template.DesireType.ToString().ToLower() + "_text"),
                            Loca.Get("popup_need_general_title"),
                            desire.Template.DesireType.GetIconName(),
                            new NotificationButton[]
                                {
                                    new NotificationButton(Loca.Get("button_to_shop"), OnOpenShop,
                                        NotificationButtonType.Standard)
                                }));
        }

        private void OnOpenShop(INotification notification)
        {
            // Opens the shop filtered to the categories of the desire stored in _clickedDesire,
            // showing balance and advisor.
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show,
                WindowMode.ShowBalance | WindowMode.ShowAdvisor,
                new ShopWindowAction(_clickedDesire.Template.ShopCategories)));
        }

        public void OnInfoButtonClicked()
        {
            Close();
            _bus.Publish(new Navigate(this, typeof(TipWindow), NavigateAction.Show,
                WindowMode.ShowOverlay,
                new TipWindowAction("tip_visitors")));
        }
    }
}
