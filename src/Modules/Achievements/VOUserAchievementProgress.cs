/*
 * Serializable record of a user's progress on an achievement: an id and a current level number.
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
    using GalsaNia.Quatatia.Modules.Mongo;

    using Newtonsoft.Json;

    public class VOUserAchievementProgress : IUserAchievementProgress
    {
        #region Constructors and Destructors

        public VOUserAchievementProgress()
        {
        }

        #endregion

        #region Public Properties

        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        /// <summary>
        /// Level has no JsonProperty attribute, so JSON uses the property name itself.
        /// </summary>
        public int Level { get; set; }

        #endregion
    }
}
