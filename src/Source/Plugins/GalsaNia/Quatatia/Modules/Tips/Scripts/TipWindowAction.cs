/*
 * Window action carrying the id of a tip that TipWindow.Init opens directly when the manager finds
 * it.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class TipWindowAction : BaseWindowAction
    {
        public string TipId;

        public TipWindowAction(string tipId)
        {
            TipId = tipId;
        }
    }
}
