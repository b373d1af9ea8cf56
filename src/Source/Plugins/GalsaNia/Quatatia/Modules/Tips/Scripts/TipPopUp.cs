/*
 * Pages through a tip's steps in a swipe list; Init creates the provider once and sets UpdateTip
 * and ResetTip to feed each TipViewModel. OnPageChanged shows the close button only when the first
 * component on the current page holds the tip's last step. It judges this by comparing the final
 * character of the step's StepId with the parent tip's step count, and hides the button otherwise.
 */
using System;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class TipPopUp : ViewModelBehavior
    {
        public Button CloseButton;
        public SwipeListConfig SwipeListConfig;

        private SwipeListContentProvider<TipViewModel, VOTipStep> _pageContentProvider;

        protected override void Init()
        {
            base.Init();
            // The guard keeps the provider and its delegates from being recreated if Init runs
            // again.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<TipViewModel, VOTipStep>(SwipeListConfig);
                _pageContentProvider.UpdateDelegate = UpdateTip;
                _pageContentProvider.ResetDelegate = ResetTip;
            }
        }

        protected override void DeInit()
        {
            base.DeInit();
        }

        private void OnPageChanged(object sender, EventArgs e)
        {
            var vm = _pageContentProvider.GetComponentsForCurrentPage().FirstOrDefault();
            if (vm != null)
            {
                var stepCount = int.Parse(vm.Tip.StepId.Last().ToString());
                if (stepCount == vm.Tip.Parent.Steps.Count)
                {
                    CloseButton.gameObject.SetActive(true);
                    return;
                }
            }
            CloseButton.gameObject.SetActive(false);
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
