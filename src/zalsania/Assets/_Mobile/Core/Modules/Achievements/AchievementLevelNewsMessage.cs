using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Achievements;

/// <summary>
/// Communicate interesting things that happend for an achievement in the achievement system.
/// </summary>
public class AchievementLevelNewsMessage : MessageBase
{
    public enum NewsType { Unlocked, Visited }
    public NewsType Type;
    
    /// <summary>
    /// The achievement is optional; AchievementWindow's Visited message passes none and googleOnly
    /// false.
    /// </summary>
    public AchievementLevelNewsMessage(object sender, NewsType type, bool googleOnly, AchievementTask achievement = null) : base(sender)
    {
        this.Type = type;
        this.GoogleOnly = googleOnly;
        this.Achievement = achievement;
    }

    public bool GoogleOnly { get; private set; }

    public AchievementTask Achievement { get; private set; }
}
