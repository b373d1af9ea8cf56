/*
 * A plain data object that Newtonsoft.Json fills for a decoration event drop. `drop_amount`,
 * `drop_duration` and `event_id` map from snake_case keys. `Currency` and `Price` carry no
 * JsonProperty, so they bind by their own property names.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Events.DecoEvents
{
    public class VOEventDecoInfo
    {
        public VOEventDecoInfo()
        {
        }

        [JsonProperty("drop_amount")]
        public uint DropAmount { get; set; }

        [JsonProperty("drop_duration")]
        public uint DropDuration { get; set; }

        public Currency Currency { get; set; }

        public uint Price { get; set; }

        [JsonProperty("event_id")]
        public string EventId { get; set; }
    }
}
