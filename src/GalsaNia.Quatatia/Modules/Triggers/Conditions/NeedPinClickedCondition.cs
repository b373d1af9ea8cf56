/*
 * Task condition that gains one progress each time a need pin of the configured need type is
 * clicked, counted from bus messages received after Init subscribes.
 */
using System;
using System.ComponentModel;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Messages;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Triggers when the need of an enclosure is (de)activated.")]
    public class NeedPinClickedCondition : VOCondition
    {
	    [JsonProperty("need_type")]
	    public NeedType NeedType { get; set; }

	    protected override int CalcProgress()
	    {
		    return 0;
	    }

	    protected override void Init()
        {
            Subscribe(_bus.Subscribe<NeedPinClickedMessage>(OnPinClicked));
        }

	    void OnPinClicked(NeedPinClickedMessage msg)
	    {
            if(msg.NeedType == NeedType)
            {
                Progress += 1;
            }
		}

        public override string GetTaskText()
        {
            // Example: a need type X gives the key task_need_pin_clicked_x_text, so a key must
            // exist for each need type used.
            return Loca.Get("task_need_pin_clicked_" + NeedType.ToString().ToLower() + "_text");
        }
    }
}
