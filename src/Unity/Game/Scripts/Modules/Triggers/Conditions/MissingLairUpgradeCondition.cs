/*
 * Condition that counts MissingLairUpgradeMessage events. Init subscribes, and each message raises
 * Progress by one, while CalcProgress always reports 0 and the task text is empty.
 */
using System.ComponentModel;
using GalsaNia.Quatatia.Modules.Breeding.Messages;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [System.Serializable]
    [Description("Triggers after missingLairUpgrade popup is shown.")]
    public class MissingLairUpgradeCondition : VOCondition
    {
        public MissingLairUpgradeCondition()
        {
        }

        public override string GetTaskText()
        {
            return string.Empty;
        }

        protected override int CalcProgress()
        {
            return 0;
        }

        protected override void Init()
        {
            Subscribe(_bus.Subscribe<MissingLairUpgradeMessage>(OnMissingLairUpgrade));
        }

        private void OnMissingLairUpgrade(MissingLairUpgradeMessage obj)
        {
            Progress += 1;
        }
    }
}
