/*
 * Shows a badge with the total number of boosters across all templates that have a base price. It
 * recomputes that total whenever a BoosterAmountChangedMessage arrives. The badge is visible only
 * when the total is above zero and the linked unlockable button, if any, is unlocked. Awake
 * subscribes to the bus and the lock event, and OnDestroy removes both.
 */
using System;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Unlocking.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Booster.Scripts
{
    public class BoosterAmountInfo : MonoBehaviour
    {
        public Text Amount;
        public UnlockableButton UnlockableButton;

        private IBoosterManager _boosterManager;
        /// <summary>
        /// Starts at zero and changes only when an amount message arrives.
        /// </summary>
        private int _amount;
        private MessageSubscriptionToken _amountChangedToken;

        private void Awake()
        {
            _boosterManager = ServiceLocator.Instance.GetService<IBoosterManager>();
            _amountChangedToken = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<BoosterAmountChangedMessage>(OnBoosterAmountChanged);

            if (UnlockableButton)
            {
                UnlockableButton.OnLockedStateChanged += OnLockedStateChanged;
            }
        }

        private void OnDestroy()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Unsubscribe(_amountChangedToken);

            if (UnlockableButton)
            {
                UnlockableButton.OnLockedStateChanged -= OnLockedStateChanged;
            }
        }

        private void OnLockedStateChanged()
        {
            RefreshVisibility();
        }

        private void RefreshVisibility()
        {
            // Without an UnlockableButton only the amount counts. For example, an amount of 2
            // shows the badge unless the button is locked.
            gameObject.SetActive(((UnlockableButton == null) || UnlockableButton.IsUnlocked) && _amount > 0);
        }

        private void OnBoosterAmountChanged(BoosterAmountChangedMessage obj)
        {
            // Templates without a base price are left out of the total.
            var templates = _boosterManager.Templates.Where(e => e.BasePrice != null);

            _amount = 0;
            foreach (var boosterTemplate in templates)
            {
                _amount += _boosterManager.GetBoosterAmount(boosterTemplate.Id);
            }

            // A zero total keeps the old text, but the badge is then hidden.
            if (_amount > 0)
            {
                Amount.text = _amount.ToString();
            }

            RefreshVisibility();
        }
    }
}
