using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Pages;
using GalsaNia.Quatatia.Utility;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace GalsaNia.Quatatia.Park {
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EnclosureObjectType {
        Drinking,
        Feeding,
        Toy,
        Lair
    }
}
