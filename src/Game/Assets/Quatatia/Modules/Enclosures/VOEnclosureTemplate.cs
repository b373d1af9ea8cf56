/*
 * Template data for an enclosure kind read from JSON: its base space, enclosure type, construction
 * time, decoration space with its increase, and the price of an extension.
 */
using System;
using GalsaNia.Quatatia.Modules.Construction.Entities;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    [Serializable]
    public class VOEnclosureTemplate : VOParkObjectTemplate, IConstructionTemplate
    {
        public int Space { get; set;}
        /// <summary>
        /// EnclosureBuiltCondition matches this Type against its optional SubType.
        /// </summary>
        public EnclosureType Type { get; set;}

        [JsonProperty("construction_time")]
        public int ConstructionTime { get; set; }
        [JsonProperty("deco_space")]
        public int DecoSpace { get; set;}
        [JsonProperty("deco_space_increase")]
        public int DecoSpaceIncrease { get; set;}

        [JsonProperty("extension_price")]
        public IBasePrice ExtensionPrice { get; set; }
    }
}
