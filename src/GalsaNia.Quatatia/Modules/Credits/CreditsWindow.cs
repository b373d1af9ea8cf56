/*
 * Credits window that sets its scrollbar value to 1 once the base window's late initialization has
 * run.
 */
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Credits
{
    public class CreditsWindow : BaseWindow
    {

        public Scrollbar Scrollbar;

        protected override void LateInit()
        {
            base.LateInit();
            Scrollbar.value = 1;
        }
    }
}
