/*
 * Shows a tip as a notification popup whose steps are swipe pages, and marks the tip read when it
 * closes. ProcessData loads the tip's steps into a swipe-list provider. The close button is
 * offered only on the last step, and the data's MayUseCloseButton mirrors its visibility.
 * OnPageChanged checks this again each time the provided subset changes, and Init and DeInit
 * attach and detach it on the provider that ProcessData creates. Close calls TipManager.TipRead,
 * which records the tip only if the user did not know it yet.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using System;
using System.Linq;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class TipNotification : AbstractNotification<TipNotificationData>
    {
        public Button CloseButton;
        public SwipeListConfig SwipeListConfig;

        private SwipeListContentProvider<TipViewModel, VOTipStep> _pageContentProvider;

        protected override void ProcessData(TipNotificationData data)
        {
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<TipViewModel, VOTipStep>(SwipeListConfig);
                _pageContentProvider.UpdateDelegate = UpdateTip;
                _pageContentProvider.ResetDelegate = ResetTip;
            }
            _pageContentProvider.UpdateData(data.Tip.Steps);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);

            // A single-step tip is already on its last page, so the close button is available
            // right away.
            if (data.Tip.Steps.Count == 1)
            {
                CloseButton.gameObject.SetActive(true);
                data.MayUseCloseButton = true;
            }
            else
            {
                CloseButton.gameObject.SetActive(false);
                data.MayUseCloseButton = false;
            }
        }

        public override void Close()
        {
            base.Close();
            var tip = Data.Tip;
            var tipManager = _serviceLocator.GetService<ITipManager>();
            tipManager.TipRead(tip);
        }

        protected override void Init()
        {
            base.Init();
            _pageContentProvider.OnSubsetChanged += OnPageChanged;
        }

        protected override void DeInit()
        {
            base.DeInit();
            _pageContentProvider.OnSubsetChanged -= OnPageChanged;
        }

        private void OnPageChanged(object sender, EventArgs e)
        {
            var vm = _pageContentProvider.GetComponentsForCurrentPage().FirstOrDefault();
            if (vm != null)
            {
                // The last character of StepId is read as the step number, so a step id ending in
                // 3, in a tip with 3 steps, counts as the last page.
                var stepCount = int.Parse(vm.Tip.StepId.Last().ToString());
                if (stepCount == vm.Tip.Parent.Steps.Count)
                {
                    CloseButton.gameObject.SetActive(true);
                    Data.MayUseCloseButton = true;
                    return;
                }
            }
            // With no component on the page, or on any step before the last, the close button is
            // hidden and may not be used.
            CloseButton.gameObject.SetActive(false);
            Data.MayUseCloseButton = false;
        }

        private void UpdateTip(TipViewModel vm, VOTipStep data, int index)
        {
            vm.Tip = data;
        }

        private void ResetTip(TipViewModel vm, int index)
        {
            vm.Tip = null;
        }
    }
}
