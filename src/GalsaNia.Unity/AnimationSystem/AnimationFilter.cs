using System.Collections.Generic;
using System.Linq;
using GalsaNia.Unity.AnimationSystem.Config;

namespace GalsaNia.Unity.AnimationSystem
{
    /// <summary>
    /// The plain filter: any of the state's animations, each as likely as the others.
    /// </summary>
    public class AnimationFilter : IAutoAnimationFilter
    {
        public AutoAnimationAnimConfig FilterAnimations(AutoAnimationController sender, IEnumerable<AutoAnimationAnimConfig> animations)
        {
            var list = animations.ToList();
            if (list.Count == 0)
            {
                return null;
            }
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
