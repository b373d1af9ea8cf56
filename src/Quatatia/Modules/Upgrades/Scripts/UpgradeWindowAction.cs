/*
 * Action type for UpgradeWindow; it adds nothing to its base.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
    public class UpgradeWindowAction : BaseWindowAction
    {
    }
}
