/*
 * Checks that the payment manager takes balances from the user data message and then weighs,
 * counts and pays prices against the balance of each price's own currency. The constants stub is
 * registered before the manager is built, and the manager is registered as its own balance
 * validator before the balances are published.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.User.Messages;
using Xunit;

namespace Quatatia.Tests.Model
{
    [Collection("Engine loop")]
    public class PriceAndBalanceTests
    {
        /// <summary>
        /// Constants stub that is always initialized and answers 1000 for every number asked of it.
        /// </summary>
        private class Constants : IGameConstants
        {
            public int PriorityNum { get { return 0; } }
            public bool IsInitialized { get { return true; } }
            public void Initialize() { }
            public void DeInitialize() { }
            public float GetNumber(string key) { return 1000; }
        }

        [Fact]
        public void PriceIsCheckedAgainstTheBalanceOfItsCurrencyAndPaidFromIt()
        {
            var bus = new MessageBus();
            var locator = new ServiceManager();
            locator.RegisterInstance<IMessageBus>(null, bus);
            locator.RegisterInstance<IGameConstants>(null, new Constants());
            ServiceLocator.Instance = locator;

            var payment = new PaymentManager(null, bus, null, null, new Statistics(bus));
            payment.RegisterValidator(payment, PriceType.Balance);
            bus.Publish(new UserDataReceivedMessage(this, new GetUserResponse
            {
                Balance = new Dictionary<string, int> { { "balance_default", 100 }, { "balance_premium", 5 } }
            }));

            // 50 times 2 is exactly the 100 held and still passes; 6 premium against the 5 held
            // fails on the balance.
            Assert.Equal(PaymentFailure.None, payment.HasSufficientBalance(new VOPrice(50, Currency.Default), 2));
            Assert.Equal(PaymentFailure.Balance, payment.HasSufficientBalance(new VOPrice(6, Currency.Premium), 1));
            // 100 divided by 40 allows 2 whole purchases.
            Assert.Equal(2, payment.GetMaxPossibleBuyAmount(new VOPrice(40, Currency.Default)));

            // Paying 30 twice takes 60 from 100 and leaves 40; the premium balance stays at 5.
            payment.PayPrice(new VOPrice(30, Currency.Default), 2);
            Assert.Equal(40u, payment.GetBalance(Currency.Default));
            Assert.Equal(5u, payment.GetBalance(Currency.Premium));
        }
    }
}
