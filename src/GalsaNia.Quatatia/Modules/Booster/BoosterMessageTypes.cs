/*
 * Defines two bus messages. The first tells listeners such as BoosterAmountInfo that booster
 * counts changed. The second carries the booster whose opening the server confirmed, which the
 * game window waits for.
 */
using GalsaNia.Core.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BoosterAmountChangedMessage : MessageBase
    {
        public BoosterAmountChangedMessage(object sender) : base(sender){}
    }

    public class OpenBoosterValidatedMessage : MessageBase
    {
        public OpenBoosterValidatedMessage(object sender, IBooster booster)
            : base (sender)
        {
            Booster = booster;
        }

        public IBooster Booster { get; private set; }
    }
}
