/*
 * One level of an achievement template, holding the conditions to meet and the actions tied to the
 * level.
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
    using System;
    using System.Collections.Generic;

    using GalsaNia.Quatatia.Modules.Mongo;
    using GalsaNia.Quatatia.Modules.Triggers.Actions;
    using GalsaNia.Quatatia.Modules.Triggers.Conditions;

    using Newtonsoft.Json;

    [Serializable]
    public class VOAchievementLevel
    {
        #region Constructors and Destructors

        public VOAchievementLevel()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Title, Description and HasCustomTitle are excluded from JSON, so they stay at their
        /// defaults after deserialization unless code assigns them.
        /// </summary>
        [JsonIgnore]
        public bool HasCustomTitle { get; set; }

        [JsonIgnore]
        public string Title { get; set; }

        [JsonIgnore]
        public string Description { get; set; }

        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("conditions")]
        public List<VOCondition> Conditions { get; set; }

        [JsonProperty("actions")]
        public List<VOAction> Actions { get; set; }

        #endregion
    }
}
