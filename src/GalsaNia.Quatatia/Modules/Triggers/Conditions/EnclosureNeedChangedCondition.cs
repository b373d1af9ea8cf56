/*
 * Task condition that gains one progress each time an enclosure need of the configured type
 * switches to the configured state, optionally only in enclosures holding a given animal. Progress
 * comes only from messages received after Init subscribes; CalcProgress returns 0.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Triggers when the need of an enclosure is (de)activated.")]
    public class EnclosureNeedChangedCondition : VOCondition
    {
	    [JsonProperty("need_type")]
	    public NeedType NeedType { get; set; }

	    [JsonProperty("active")]
	    [Description("Should the need be active or inactive")]
	    public Boolean Active { get; set; }

	    [JsonProperty("animal_id")]
	    [ExcelField("Tiere", "identifier", true)]
	    [Description("Optional: track need change for specific animal")]
	    [TypeConverter(typeof(ExcelFieldConverter))]
	    public string AnimalId { get; set; }

	    protected override int CalcProgress()
	    {
		    return 0;
	    }

	    protected override void Init()
        {
            Subscribe(_bus.Subscribe<EnclosureNeedChangedMessage>(OnNeedChanged));
        }

	    void OnNeedChanged(EnclosureNeedChangedMessage msg)
	    {
		    // Messages for other need types, or for the opposite state, are ignored.
		    if (msg.NeedType != NeedType || msg.NeedActive != Active) return;

		    // An empty or null AnimalId counts every matching change in any enclosure.
		    if (String.IsNullOrEmpty(AnimalId))
		    {
			    Progress += 1;
		    }
		    else 
		    {
			    // Every contained animal is checked here, not only the first, so a mixed enclosure
			    // counts if any animal matches.
			    GameEntity animalEntity = msg.Enclosure.GetContainedObjectsByModule<AnimalDataProvider>().FirstOrDefault(e => e.GetModule<AnimalDataProvider>().Template.Id == AnimalId);

			    if (animalEntity != null)
			    {
				    Progress += 1;
			    }
		    }
		}

        /// <summary>
        /// No task text is shown for this condition.
        /// </summary>
        public override string GetTaskText()
        {
            return String.Empty;
        }
    }
}
