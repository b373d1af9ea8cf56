/*
 * Serializable achievement template as read from JSON: an id, its ordered levels, a Google id, a
 * flag that marks it Google only, and a category.
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
    using System;

    using GalsaNia.Quatatia.Modules.Mongo;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [Serializable]
    public class VOAchievement : IAchievement
    {
        #region Constructors and Destructors

        public VOAchievement()
        {
        }

        #endregion

        #region Public Properties

        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("achievement_levels")]
        public VOAchievementLevel[] AchievementLevels { get; set; }

        [JsonProperty("google_id")]
        public string GoogleId { get; set; }

        [JsonProperty("google_only")]
        public bool GoogleOnly { get; set; }

        /// <summary>
        /// The category enum is written and read as its member name rather than its number, under
        /// the default property name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public AchievementCategory Category { get; set; }

        #endregion
    }
}
