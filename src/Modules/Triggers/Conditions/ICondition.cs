/*
 * Defines the condition contract used by ITask. A condition tracks int progress toward an int
 * target, both settable. It reports fulfilled and almost fulfilled flags and gives progress and
 * task texts. Events announce fulfilment, progress changes and almost fulfilled changes. Register,
 * DeRegister and CleanUp manage its lifetime, and GetParams exports its parameters.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions {

    public delegate void ConditionFulfilled(ICondition sender);
    public delegate void ConditionProgressChange(ICondition condition);
    /// <summary>
    /// Unlike the other two delegates, this one receives an int value instead of the condition.
    /// </summary>
    public delegate void ConditionAlmostFulfilledChange(int value);

    /// <summary>
    /// Comparison operators: equal to, at most, or at least.
    /// </summary>
    public enum EnumOperator {
        equals, equalsOrLess, equalsOrGreater
    }

    public interface ICondition {

        event ConditionFulfilled OnFullfilled;
        event ConditionProgressChange OnProgressChanged;
        event ConditionAlmostFulfilledChange OnAlmostFulfilledChanged;

        int Target { get; set; }
        int Progress { get; set; }

        string GetProgressText();
        string GetTaskText();
        bool Fulfilled { get; }
        bool AlmostFulfilled { get; }

        void Register();
        void DeRegister();

        void CleanUp();

        Dictionary<string, object> GetParams();
    }
}
