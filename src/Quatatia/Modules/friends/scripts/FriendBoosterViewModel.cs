/*
 * Shows progress toward the friend booster from the Friend_point balance and lets the user claim
 * it. The bar, the sparkle effect, the claim button and the help button refresh on init and on
 * every BalanceChanged message. Claiming opens an owned booster directly, or otherwise pays
 * through a ClaimBoosterRequest and opens the booster only if the payment succeeds. Either way,
 * the claim button animation is reset afterwards.
 */
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using System;

using GalsaNia.Quatatia.Modules.Friends.Payment;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts {
public class FriendBoosterViewModel : ViewModelBehavior, ITextToolTipProvider {
    public ProgressBar FriendsHelpedBar;
    public Button ClaimBoosterButton;
    public GameObject SparkleEffect;

    public Button HelpButton;
    public Text HelpButtonText;

    public Animation ClaimBoosterButtonAnimation;

    private IBalanceProvider _balance;
    private IBoosterManager _boosterManager;
    private IPaymentManager _paymentManager;

    public string ToolTipText {
        get {
            // The tooltip shows the missing amount as bar maximum minus bar current. With a
            // maximum of 10 and a current of 7 it shows 3.
            return Loca.Get("tt_friend_booster_button",
                "missing_amount",
                (FriendsHelpedBar.MaxAmount - FriendsHelpedBar.CurrentAmount).ToString());
        }
    }

    public string ToolTipTitle {
        get { return string.Empty; }
    }

    public void OnClaimBooster() {
        // An owned booster is opened without any payment. Only when none is owned does the code go
        // through the payment manager.
        if (_boosterManager.GetBoosterAmount("booster_friend") > 0) {
            _boosterManager.OpenBooster("booster_friend");
            SendMessageUpwards("OnBoosterClaimed", SendMessageOptions.DontRequireReceiver);
        } else {
            var template = _boosterManager.GetTemplate("booster_friend");
            var request = new ClaimBoosterRequest(template, _boosterManager);
            // The booster opens and OnBoosterClaimed is sent upwards only when ExecuteRequest
            // returns true. On failure nothing else happens.
            if(_paymentManager.ExecuteRequest(request)) {
                _boosterManager.OpenBooster((string)template.Id);
                SendMessageUpwards("OnBoosterClaimed", SendMessageOptions.DontRequireReceiver);
            }
        }
        // The clip is sampled at time 0 before stopping, so the button returns to its first frame
        // instead of freezing mid-animation.
        ClaimBoosterButtonAnimation.clip.SampleAnimation(ClaimBoosterButton.gameObject, 0);
        ClaimBoosterButtonAnimation.Stop();
    }

    protected override void registerServices() {
        base.registerServices();

        _balance = _serviceLocator.GetService<IBalanceProvider>();
        _boosterManager = _serviceLocator.GetService<IBoosterManager>();
        _paymentManager = _serviceLocator.GetService<IPaymentManager>();
    }

    protected override void Init() {
        base.Init();

        AddSubscribtionForCleanup(_bus.Subscribe<BalanceChanged>(OnBalanceChanged));

        UpdateFriendsHelpedBar();
    }

    private void OnBalanceChanged(BalanceChanged obj) {
        UpdateFriendsHelpedBar();
    }

    private void UpdateFriendsHelpedBar() {
        uint amountHelped = _balance.GetBalance(Currency.Friend_point);
        int helpToGetBooster = (int)Const.Get("friend_booster_price");

        FriendsHelpedBar.MaxAmount = helpToGetBooster;
        FriendsHelpedBar.CurrentAmount = amountHelped > 10 ? 10 : (float)amountHelped;

        // The booster counts as claimable when the points reach the configured price or a booster
        // is already owned. Either one lights the sparkle, enables the claim button and shows the
        // help button.
        var enoughAmountToOpenBooster = (amountHelped >= helpToGetBooster)
            || (_boosterManager.GetBoosterAmount("booster_friend") > 0);

        if (enoughAmountToOpenBooster) {
            ClaimBoosterButtonAnimation.Play();
        }
        SparkleEffect.SetActive(enoughAmountToOpenBooster);

        // HelpButton and HelpButtonText are optional references. They are only touched when
        // assigned.
        if (HelpButton != null) {
            HelpButton.gameObject.SetActive(enoughAmountToOpenBooster);
        }
        ClaimBoosterButton.interactable = enoughAmountToOpenBooster;

        if (HelpButtonText != null) {
            // The button count is the owned boosters plus the boosters the points could buy. For
            // example, 2 owned, 25 points and a price of 10 give 2 + 25 / 10 = 4. A price of 0
            // skips the division.
            var amount = _boosterManager.GetBoosterAmount("booster_friend");
            if (helpToGetBooster != 0) {
                amount += (int)amountHelped / helpToGetBooster;
            }
            HelpButtonText.text = Loca.Get("open_friend_booster_button_text", "amount", $"{amount}");
        }
    }
}
}
