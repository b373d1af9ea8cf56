/*
 * Condition holding a probability value; it subscribes to nothing, nothing in it advances progress
 * from 0, and its progress text is a fixed string.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    public class ProbabilityCondition : VOCondition
    {
        public int probability { get; set; }

        public override string GetTaskText()
        {
            return string.Empty;
        }

        protected override int CalcProgress()
        {
            return 0;
        }

        protected override void Init()
        {
            
        }

        public override string GetProgressText()
        {
            return "Dont use in frontend";
        }
    }
}
