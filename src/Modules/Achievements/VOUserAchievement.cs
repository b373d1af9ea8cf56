/*
 * One user's instance of an achievement: its id, the template id it points to, the finish time,
 * and the linked template and task objects.
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
    using System;

    using GalsaNia.Quatatia.Modules.Mongo;
    using GalsaNia.Quatatia.Modules.Tasks;

    using Newtonsoft.Json;

    public class VOUserAchievement : IUserAchievement
    {
        #region Constructors and Destructors

        public VOUserAchievement()
        {
        }

        #endregion

        #region Public Properties

        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        public DateTime? Finished { get; set; }

        [JsonProperty("achievement_id")]
        public MongoId AchievementTemplateId { get; set; }

        public IAchievement Template { get; set; }

        /// <summary>
        /// Finished is the only marker of completion: a null timestamp means the achievement is
        /// still running.
        /// </summary>
        public bool IsFinished()
        {
            return Finished.HasValue;
        }

        public ITask Task { get; set; }
        #endregion
    }
}
