using System.Collections.Generic;
using GalsaNia.Unity.AnimationSystem.Config;

namespace GalsaNia.Unity.AnimationSystem
{
    /// <summary>
    /// Chooses which of a visual state's animations an <see cref="AutoAnimationController"/> plays next.
    /// </summary>
    public interface IAutoAnimationFilter
    {
        /// <summary>The animation to play, or null for none.</summary>
        AutoAnimationAnimConfig FilterAnimations(AutoAnimationController sender, IEnumerable<AutoAnimationAnimConfig> animations);
    }
}
