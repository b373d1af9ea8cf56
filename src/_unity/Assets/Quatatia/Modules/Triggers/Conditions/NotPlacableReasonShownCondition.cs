/*
 * Condition that counts how often a given not-placable reason is shown, with Reason read from JSON
 * under the name reason.
 */
using GalsaNia.Quatatia.Input;
using System;
using System.ComponentModel;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    public class NotPlacableReasonShownCondition : VOCondition
    {
        [Newtonsoft.Json.JsonProperty("reason")]
        [TypeConverter(typeof(GalsaNia.WonderlandEditor.NotPlacableReasonConverter))]
        public string Reason { get; set; }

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
            Subscribe(_bus.Subscribe<NotPlacableReasonsShownMessage>(OnReasonsShown));
        }

        void OnReasonsShown(NotPlacableReasonsShownMessage obj)
        {
            // Any adds at most one per message, even when several entries carry the reason; the
            // string match is exact and case-sensitive.
            if(obj.Reasons.Any(e => e.Reason == Reason))
            {
                Progress++;
            }
        }
    }
}
