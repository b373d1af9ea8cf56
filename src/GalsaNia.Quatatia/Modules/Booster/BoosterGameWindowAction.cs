/*
 * Carries the booster for BoosterGameWindow and whether the window must wait for server validation
 * before showing the overview.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BoosterGameWindowAction : BaseWindowAction
    {
        public BoosterGameWindowAction(IBooster booster, bool waitForValidation)
        {
            this.Booster = booster;
            WaitForValidation = waitForValidation;
        }

        public IBooster Booster { get; protected set; }

        public bool WaitForValidation { get; protected set; }
    }
}
