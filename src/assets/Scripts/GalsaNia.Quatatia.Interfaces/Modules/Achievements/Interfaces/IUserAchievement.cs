namespace GalsaNia.Quatatia.Modules.Achievements
{
    using System;
    using GalsaNia.Quatatia.Modules.Mongo;
    using GalsaNia.Quatatia.Modules.Tasks;

    /// <summary>
    /// This interface represent the user's achievement.
    /// </summary>
    public interface IUserAchievement
    {
        /// <summary>
        /// Nullable DateTime; null means no finish time is set, and IsFinished is the separate
        /// finished check.
        /// </summary>
        DateTime? Finished { get; set; }

        /// <summary>
        /// Gets template of the achievement.
        /// </summary>
        IAchievement Template { get; set; }

        /// <summary>
        /// Gets the id of the user's achievement. 
        /// </summary>
        MongoId Id { get; set; }

        /// <summary>
        /// Gets the task of the user's achievement. 
        /// </summary>
        ITask Task { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is finished.
        /// </summary>
        /// <returns><c>true</c> if this instance is finished; otherwise, <c>false</c>.</returns>
        bool IsFinished();
    }
}
