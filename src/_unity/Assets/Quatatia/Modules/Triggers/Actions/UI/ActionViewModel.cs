/*
 * Unity view for one IVisualizableAction: assigning Action redraws the bound widgets at once, and
 * a null action hides the whole GameObject.
 */
using UnityEngine;
using System;

using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    public class ActionViewModel : MonoBehaviour
    {
        public Image Icon;
        public Image SubIcon;
        public Text Amount;
        public Text Description;
        public RarityBorder RarityBorder;

        private IVisualizableAction _action;

        /// <summary>
        /// The setter always calls Refresh, so assigning the same action again also redraws it.
        /// </summary>
        public IVisualizableAction Action
        {
            get { return _action; }
            set
            {
                _action = value;
                Refresh();
            }
        }

        /// <summary>
        /// Icon and Amount are used without a null check, while SubIcon, Description and
        /// RarityBorder are optional and skipped when unassigned.
        /// </summary>
        private void Refresh()
        {
            if (Action == null)
            {
                gameObject.SetActiveWithCheck(false);
            }
            else
            {
                gameObject.SetActiveWithCheck(true);

                Icon.sprite = Action.GetIcon();
                Amount.text = Action.GetAmountText();

                if (SubIcon != null)
                {
                    var subIcon = Action.GetSubIcon();
                    // A null sub-icon sprite hides the sub-icon object rather than showing an
                    // empty image.
                    SubIcon.gameObject.SetActive(subIcon != null);
                    SubIcon.sprite = subIcon;
                }

                if (Description != null)
                {
                    Description.text = Action.GetDescription();
                }

                if (RarityBorder != null)
                {
                    RarityBorder.Rarity = Action.GetRarity();
                }
            }
        }
    }
}
