/*
 * Trigger action that publishes a focus message on the centre cell of each enclosure that has an
 * active need of the configured type.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [System.Serializable]
    public class FocusEnclosureWithActiveNeedAction : VOAction
    {
		[JsonProperty("need_type")]
		public NeedType NeedType { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
	        var instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
	        var enclosures = instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);
	        foreach (var enclosure in enclosures)
	        {
		        foreach (var needModule in enclosure.GetModules<EnclosureNeedModule>())
		        {
			        if (needModule.NeedType != NeedType || !needModule.NeedActive) continue;
			        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(enclosure.Spatial.CenterCell, this));
			        // The break only ends the need loop for this enclosure, so with several
			        // matching enclosures one focus message is sent per enclosure, in entity
			        // order.
			        break;
		        }
	        }
        }
    }
}
