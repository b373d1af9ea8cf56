/*
 * Shows one PopupDisplayData entry as an icon for its value kind beside value and description
 * texts. Setting Data redraws at once. All four icons are hidden and then the one matching
 * ValueType is shown, which happens only when all four icon references are assigned.
 */
using System;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class PopupDisplayViewModel : ViewModelBehavior
    {
        public Image MoneyIcon;
        public Image PremiumIcon;
        public Image XpIcon;
        public Image BreedingIcon;
        public Text Value;
        public Text Description;

        public LayoutGroup LayoutGroup;

        private PopupDisplayData _data;

        public PopupDisplayData Data
        {
            get { return _data; }
            // The value must not be null, because Refresh reads its fields directly.
            set
            {
                _data = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            // If any icon is unassigned, all icons are left as they were while the texts still
            // update.
            if (MoneyIcon != null && PremiumIcon != null && XpIcon != null && BreedingIcon != null)
            {
                MoneyIcon.gameObject.SetActive(false);
                PremiumIcon.gameObject.SetActive(false);
                XpIcon.gameObject.SetActive(false);
                BreedingIcon.gameObject.SetActive(false);
                // A ValueType outside the four cases leaves every icon hidden.
                switch (_data.ValueType)
                {
                    case PopupDisplayData.ValueTypes.Money:
                        MoneyIcon.gameObject.SetActive(true);
                        break;
                    case PopupDisplayData.ValueTypes.Premium:
                        PremiumIcon.gameObject.SetActive(true);
                        break;
                    case PopupDisplayData.ValueTypes.Xp:
                        XpIcon.gameObject.SetActive(true);
                        break;
                    case PopupDisplayData.ValueTypes.BreedingChance:
                        BreedingIcon.gameObject.SetActive(true);
                        break;
                }
            }

            if (Value != null)
            {
                Value.text = _data.Value;
            }

            if (Description != null)
            {
                Description.text = _data.Description;
            }
        }
    }
}
