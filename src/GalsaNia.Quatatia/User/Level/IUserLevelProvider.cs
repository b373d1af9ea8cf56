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

        /// <summary>
        /// Grants experience, shown as an icon flying from the world position to the level bar. The experience
        /// counts when the icon lands, or at once with overrideRoutine; onlyVisualize shows it without granting.
        /// </summary>
        void GrantXp(int xp, Vector3 worldPos, bool visualize = true, bool onlyVisualize = false, bool overrideRoutine = false);
        VOLevelTemplate GetLevelTemplateByXp(long xp);
        VOLevelTemplate GetLevelTemplateByLevel(int level);
    }
}
