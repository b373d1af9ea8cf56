/*
 * Fills optional text labels and a price display from an IBasicToolTipInfoProvider whenever the
 * Data property is assigned. Any UI field left unassigned in the inspector is skipped.
 */
namespace GalsaNia.Quatatia.Modules.ToolTips.Scripts
{
    using Modules.Notifications.Scripts;

    using UnityEngine;
    using UnityEngine.UI;

    public class BasicToolTipInfo : MonoBehaviour
    {
        public Text Title;

        public Text Description;

        public Text ErrorMessage;

        public PriceDisplayConfig Price;

        private IBasicToolTipInfoProvider _data;

        public IBasicToolTipInfoProvider Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                // Assigning Data is the only thing that starts a refresh. Later changes inside the
                // provider are not shown until Data is set again.
                Refresh();
            }
        }

        private void Refresh()
        {
            if (Title != null)
            {
                Title.text = Data.Title;
            }

            if (Description != null)
            {
                Description.text = Data.Description;
            }

            if (Price != null)
            {
                Price.Price = Data.Price;
            }

            if (ErrorMessage != null)
            {
                // Passes true only when ErrorMessage is non-empty, so the error label's object is
                // requested only for a real message.
                ErrorMessage.gameObject.SetActiveWithCheck(!string.IsNullOrEmpty(Data.ErrorMessage));
                ErrorMessage.text = Data.ErrorMessage;
            }
        }
    }
}
