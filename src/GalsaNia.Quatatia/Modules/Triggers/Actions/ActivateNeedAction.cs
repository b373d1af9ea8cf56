/*
 * Trigger action that switches on one need of a given type in every enclosure holding the
 * configured animal. For each enclosure it checks only the first contained animal; if that
 * animal's template id matches, the first need module of that type that is not yet active is
 * started at the current time. Enclosures where every such need is already active are left
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;
using GalsaNia.WonderlandEditor;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    [Description("Activates the defined need for all animals with the given AnimalId. Used for tutorial stuff.")]
    public class ActivateNeedAction : VOAction
    {
		[JsonProperty("need_type")]
		public NeedType NeedType { get; set; }

		[JsonProperty("animal_id")]
		[ExcelField("Tiere", "identifier", false)]
		[Description("Which animals need should be activated")]
		[TypeConverter(typeof(ExcelFieldConverter))]
		public string AnimalId { get;set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
	        var instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
	        var enclosures = instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);
	        foreach (var enclosure in enclosures)
	        {
		        // Only the first contained animal decides the match; an empty enclosure gives null
		        // and is skipped.
		        var animalEntity = enclosure.GetModule<EnclosureContainerModule>()
			        .GetContainedObjectsByModule<AnimalDataProvider>().FirstOrDefault();
		        if (animalEntity == null || animalEntity.GetModule<AnimalDataProvider>().Template.Id != AnimalId) continue;

		        foreach (var needModule in enclosure.GetModules<EnclosureNeedModule>())
		        {
			        if (needModule.NeedType != NeedType || needModule.NeedActive) continue;
			        needModule.SetNeed(EpochTime.NOW());
			        // The break limits the action to one started need per enclosure.
			        break;
		        }
	        }
        }
    }
}
