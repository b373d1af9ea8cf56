/*
 * Unity HUD widget that shows the default and premium currency balances and animates them when
 * they change. Awake registers the widget as the static Instance, subscribes to currency change
 * messages and starts both counters at "0". Each change tweens the matching counter from the old
 * value to the new one, with iTween calling the update method named in the tween on every step.
 * The widget also exposes the icon positions as drop targets and opens the bank or payment window.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Payment.Premium;
using GalsaNia.Core.Service;


public class BalanceWidget : MonoBehaviour
{
    public Text CurrencyDefault;
    public Text CurrencyPremium;

    public Transform PremiumIcon;
    public Transform DefaultIcon;

    /// <summary>
    /// World position of the icon, read at call time, so moving the icon moves the target.
    /// </summary>
    public Vector3 PREMIUM_DROP_LOCATION { get { return PremiumIcon.position; } }
    public Vector3 DEFAULT_DROP_LOCATION { get { return DefaultIcon.position; } }

    private IMessageBus _eventBus;
    public static BalanceWidget Instance;

    private void Awake()
    {
        // A widget that awakens later replaces this reference.
        Instance = this;

        IServiceLocator serviceLocator = ServiceLocator.Instance;

        _eventBus = serviceLocator.GetService<IMessageBus>();
        _eventBus.Subscribe<CurrencyChangedMessage>(OnBalanceChanged);

        CurrencyDefault.text = "0";
        CurrencyPremium.text = "0";

    }

   
    void OnBalanceChanged(CurrencyChangedMessage changedBalance)
    {
        if (changedBalance.Currency == Currency.Default)
        {
            // The string must match a method on this GameObject, which iTween calls with each
            // interpolated value; for example, a change from 100 to 250 calls OnUpdateDefault with
            // values rising from 100 to 250.
            UpdateText("OnUpdateDefault", (int)changedBalance.From, (int)changedBalance.To);
        }
        else if (changedBalance.Currency == Currency.Premium)
        {
            UpdateText("OnUpdatePremium", (int)changedBalance.From, (int)changedBalance.To);
        }
    }

    public Vector3 GetDropLocationForCurrency(Currency currency)
    {
        // Reads through the static Instance rather than this; an unknown currency falls back to
        // the default icon.
        switch (currency)
        {
            case Currency.Default:
                return BalanceWidget.Instance.DEFAULT_DROP_LOCATION;
            case Currency.Premium:
                return BalanceWidget.Instance.PREMIUM_DROP_LOCATION;
            default:
                return BalanceWidget.Instance.DEFAULT_DROP_LOCATION;
        }
    }

    public void ShowBankWindow()
    {
        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(BankWindow), NavigateAction.Show, WindowMode.ShowOverlay));
    }

    public void ShowPaymentWindow()
    {
        ServiceLocator.Instance.GetService<IPremiumPaymentManager>().OpenPaymentWindow();
    }

    // Private Methods //

    void UpdateText(string update, int from , int to)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "onupdate", update, "easetype", iTween.EaseType.easeInOutSine));
    }

    void OnUpdateDefault(int currentValue)
    {
        CurrencyDefault.text = GalsaNia.Quatatia.Helper.StringUtils.FormatNumber(currentValue);
    }

    void OnUpdatePremium(int currentValue)
    {
        CurrencyPremium.text = GalsaNia.Quatatia.Helper.StringUtils.FormatNumber(currentValue);
    }
}
