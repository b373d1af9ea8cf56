/*
 * One reward row of a currency-collection event's shop. `Refresh` fills it from `Reward` and the
 * caller's balance and purchase count, or hides it when there is no reward. A click is passed up
 * the hierarchy as a `RewardClicked` message with this row.
 */
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Events{
    public class EventRewardViewModel : MonoBehaviour
    {
        public GalsaNia.Quatatia.Modules.Triggers.Actions.ActionViewModel Action;
        public ProgressBar PriceProgress;
        public Button PriceButton;
        public Text BuyLimit;
        public Image CurrencyIcon;
        public Text PriceText;

        public VOEventRewardTemplate Reward;

        public void Refresh(ICurrencyCollectionEvent eventTemplate, uint currentBalance, uint buyAmount)
        {
            if(Reward == null)
            {
                gameObject.SetActive(false);
                return;
            }
            // Only the first action is shown, and an empty `Actions` list makes `First` throw.
            Action.Action = Reward.Actions.First();
            if (!string.IsNullOrEmpty(Reward.SkinOverride))
            {
                Action.Icon.sprite = (Reward.Icon);
            }
            PriceText.text = Reward.Price.ToString();
            CurrencyIcon.sprite = IconUtils.GetIcon(eventTemplate.CurrencyIcon);
            // For example, 2 purchases of a reward with limit 5 displays "2/5".
            BuyLimit.text = string.Format("{0}/{1}", buyAmount, Reward.BuyLimit);

            PriceProgress.UpdateCurrentAndMaxAmount(currentBalance, Reward.Price);
            // The button depends only on the balance, not on the buy limit. A balance of 40
            // against a price of 50 disables it.
            PriceButton.interactable = currentBalance >= Reward.Price;
            gameObject.SetActive(true);
        }

        public void OnClick()
        {
            // `SendMessageUpwards` calls `RewardClicked` on this object and its parents.
            SendMessageUpwards("RewardClicked", this);
        }
    }
}
