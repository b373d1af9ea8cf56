using System.Collections.Generic;
using GalsaNia.Unity.AnimationSystem.Config;

namespace GalsaNia.Unity.AnimationSystem
{
    /// <summary>
    /// What a debug view shows of an <see cref="AutoAnimationController"/>: its states, the state it is in,
    /// the animation it plays and each state's animations.
    /// </summary>
    public class AutoAnimationDebugInfo
    {
        private readonly AutoAnimationController _controller;

        public AutoAnimationDebugInfo(AutoAnimationController controller)
        {
            _controller = controller;
        }

        public IEnumerable<string> States
        {
            get { return _controller.StateNames; }
        }

        public string CurrentStateName
        {
            get { return _controller.CurrentStateName; }
        }

        public AutoAnimationAnimConfig CurrentAnimation
        {
            get { return _controller.CurrentAnimation; }
        }

        public IEnumerable<AutoAnimationAnimConfig> GetAnimations(string stateName)
        {
            return _controller.GetStateAnimations(stateName);
        }
    }
}
