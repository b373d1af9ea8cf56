/*
 * Condition whose progress is either zero or its full Target, depending on the player's balance in
 * one currency. It is recomputed whenever a BalanceChanged message arrives on the bus.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    public class PlayerHasBalanceCondition : VOCondition
    {
        [JsonProperty("currency")]       
        public Currency Currency { get;set; }
        [JsonProperty("compare_type")]
        public CompareType CompareType { get; set; }

        protected override int CalcProgress()
        {
            uint balance = ServiceLocator.Instance.GetService<IBalanceProvider>().GetBalance(Currency);
            switch (CompareType)
            {
                // Met when the balance is at least Target: with Target 100, a balance of 150 or
                // 100 yields 100, and a balance of 99 yields 0.
                case CompareType.GreaterThan: return balance < Target ? 0 : Target;
                // LessThan is met when the balance is at most Target; any other CompareType never
                // completes.
                case CompareType.LessThan: return balance > Target ? 0 : Target;
                default:
                    return 0;
            }
        }

        protected override void Init()
        {
            Subscribe(_bus.Subscribe<BalanceChanged>(OnBalanceChanged));
        }

        private void OnBalanceChanged(BalanceChanged obj)
        {
            RefreshProgress();
        }

        public override string GetTaskText()
        {
            return string.Empty;
        }
    }
}
