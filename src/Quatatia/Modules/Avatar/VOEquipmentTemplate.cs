/*
 * Describes a piece of equipment taken from JSON: its equipment type, a colour given as 0–255
 * channel values, and a group id. It also acts as product template extension data, pointing back
 * to its IProductTemplate. Color turns the backend channel dictionary into a Unity Color when it
 * is read.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Avatar
{
    [Serializable]
    public class VOEquipmentTemplate : IEquipmentTemplate, IProductTemplateExtension, IExtensionData
    {
        [JsonProperty("equipment_type")]
        public EquipmentType Type { get; set; }

        [JsonProperty("color")]
        public Dictionary<string, int> BackendColor { get; set; }

        /// <summary>
        /// Builds a new Color on every read from the "r", "g" and "b" keys, scaled from 0–255 to
        /// 0–1. Alpha stays 1. For example, r 255, g 128, b 0 gives (1, about 0.502, 0). A missing
        /// key throws KeyNotFoundException.
        /// </summary>
        public Color Color { get { return new Color(BackendColor["r"] / 255f, BackendColor["g"] / 255f, BackendColor["b"] / 255f); } }

        [JsonProperty("equipment_group_id")]
        public string GroupId { get; set; }

        public IProductTemplate ProductTemplate { get; set; }
    }
}
