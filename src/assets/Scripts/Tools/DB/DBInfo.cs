/*
 * Data records describing one placed object: identifier, type, cell coordinates, rotation, scale,
 * extension ids and contained items. ContainedItem maps its members to the JSON keys product_id,
 * amount and collected through Newtonsoft.Json attributes.
 */
using System;
using Newtonsoft.Json;

namespace GalsaNia.Scripts.Tools
{
    public class DBInfo : IDBInfo
    {
        public string identifier { get; set; }

        public string type { get; set; }

        public int cell_x { get; set; }

        public int cell_y { get; set; }

        public int cell_z { get; set; }

        public float rotation { get; set; }

        public float scale { get; set; }

        public string[] extension_ids { get; set; }

        public ContainedItem[] items { get; set; }
    }

    [Serializable]
    public class ContainedItem
    {
        [JsonProperty("product_id")]
        public string Identifier;

        [JsonProperty("amount")]
        public int Amount;

        [JsonProperty("collected")]
        public bool Collected { get; set; }
    }
}
