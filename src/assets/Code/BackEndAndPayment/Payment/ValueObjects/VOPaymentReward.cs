/*
 * JSON payment reward that holds an id, a list of actions mapped by property name and a separate
 * list of actions read from "special_actions".
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Payment
{
    public class VOPaymentReward
    {   
        [JsonProperty("_id")]
        public MongoId Id { get; set; }
        public List<IAction> Actions { get; set; }

        [JsonProperty("special_actions")]
        public List<IAction> SpecialActions { get; set; }
    }
}
