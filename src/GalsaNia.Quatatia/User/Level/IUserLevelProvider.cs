using GalsaNia.Core.Application;
using UnityEngine;

namespace GalsaNia.Quatatia.User.Level
{
    /// <summary>
    /// Service granting experience and telling the level it gives (UserLevelProvider).
    /// </summary>
    public interface IUserLevelProvider : IInitializable
    {
        ILevel Level { get; }

        void GrantXp(int xp, Vector3 worldPos, bool visualize = true, bool onlyVisualize = false);
        VOLevelTemplate GetLevelTemplateByXp(long xp);
        VOLevelTemplate GetLevelTemplateByLevel(int level);
    }
}
