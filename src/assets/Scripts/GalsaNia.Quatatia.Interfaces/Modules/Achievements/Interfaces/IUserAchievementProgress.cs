namespace GalsaNia.Quatatia.Modules.Achievements
{
    using GalsaNia.Quatatia.Modules.Mongo;
    /// <summary>
    /// User Achievements for sending to the server
    /// </summary>
    public interface IUserAchievementProgress
    {
        MongoId Id{get; set;}

        /// <summary>
        /// Level is an int, paired with Id for each reported achievement.
        /// </summary>
        int Level{get; set;}
    }
}
