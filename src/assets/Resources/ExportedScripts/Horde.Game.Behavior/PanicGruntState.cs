/*
 * Panic behaviour: a timed grunt state that refuses auto-attacks. The generic subclass also keeps
 * a cause value of a value type constrained to IConvertible.
 */
namespace Horde.Game.Behavior
{
    using System;

    public abstract class PanicGruntState : TemporaryGruntState
    {
        /// <summary>
        /// Leaves TimeRemaining at 0, which TemporaryGruntState treats as already expired, so
        /// TransitionsTo lets the next state in immediately.
        /// </summary>
        public PanicGruntState()
        {
        }

        public PanicGruntState(float duration) : base(duration)
        {
        }

        public override bool CanAutoAttack()
        {
            return false;
        }
    }

    public class PanicGruntState<T> : PanicGruntState
        where T : struct, IConvertible
    {
        /// <summary>
        /// Set only in the constructors and exposed read-only through Cause.
        /// </summary>
        readonly T _cause;

        public PanicGruntState(T cause)
        {
            _cause = cause;
        }

        public PanicGruntState(T cause, float duration) : base(duration)
        {
            _cause = cause;
        }

        public T Cause { get { return _cause; } }
    }
}
