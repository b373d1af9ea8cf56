using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Events
{
    /// <summary>
    /// Interface that defines a event template.
    /// </summary>
    [JsonConverter(typeof(EventConverter))]
    public interface IEventTemplate
    {
        /// <summary>
        /// The event id.
        /// </summary>
        MongoId Id { get; }

        /// <summary>
        /// The start date of the event in milliseconds.
        /// </summary>
        EpochTime StartDate { get; }

        /// <summary>
        /// The end date of the event in milliseconds.
        /// If the end and the start time is the same it is an infinity event.
        /// </summary>
        EpochTime EndDate { get; }

        /// <summary>
        /// The remove date.
        /// </summary>
        EpochTime RemoveDate { get; }

        /// <summary>
        /// All event shop items.
        /// </summary>
        IEnumerable<VOEventShopItem> ShopItems { get; }

        /// <summary>
        /// Returns the event icon.
        /// </summary>
        /// <returns>The event icon.</returns>
        Sprite GetIcon();
    }
}
