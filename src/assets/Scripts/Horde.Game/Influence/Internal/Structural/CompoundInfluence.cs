/*
 * Picks results from a list of child influences instead of summing them, with a separate rule for
 * torque, force and focus. Evaluate runs the children in order and, for each channel, keeps the
 * first non-zero value, keeps the largest, or ignores the channel. The loop stops early only once
 * every channel is settled, which happens when none uses Maximum. FindInfluence searches the
 * direct children and then nested compounds for a child of a given type.
 */
namespace Horde.Game.Influence.Internal.Structural
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Vectrics;

    public class CompoundInfluence : InternalInfluence
    {
        /// <summary>
        /// None marks a channel as settled from the start, so it keeps the zero or null left by the
        /// base reset.
        /// </summary>
        public enum SelectionMethod
        {
            FirstNonZero,
            Maximum,
            None
        }

        #region Fields

        public SelectionMethod TorqueSelection;
        public SelectionMethod ForceSelection;
        public SelectionMethod FocusSelection;

        private List<IInternalInfluence> _influences;

        private Colour[] DebugColors =
        {
            Colour.Red,
            Colour.Magenta,
            Colour.Orange,
            Colour.Blue,
            Colour.Cyan,
            Colour.Yellow,
        };

        #endregion

        #region Constructors

        public CompoundInfluence(params IInternalInfluence[] childInfluences)
        {
            _influences = childInfluences.ToList();
        }

        #endregion

        #region Properties

        public IList<IInternalInfluence> Influences
        {
            get { return _influences; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the first direct child of type T, else the first match found in nested
        /// CompoundInfluence children in list order, else default of T.
        /// </summary>
        public T FindInfluence<T>() where T : IInternalInfluence
        {
            if (_influences == null)
            {
                return default (T);
            }
            var found = _influences.OfType<T>().FirstOrDefault();
            if (found != null)
            {
                return found;
            }
            foreach (var influence in _influences.OfType<CompoundInfluence>())
            {
                found = influence.FindInfluence<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default (T);
        }

        public override void Evaluate(IMovingObject grunt)
        {
            base.Evaluate(grunt);

            bool torqueSet = TorqueSelection == SelectionMethod.None;
            bool forceSet = ForceSelection == SelectionMethod.None;
            bool focusSet = FocusSelection == SelectionMethod.None;

            // Largest absolute torque seen among children that report a focus; starting at -1 lets
            // the first such child win even with zero torque.
            float maxTorque = -1;

            for (int i = 0; i < _influences.Count; i++)
            {
                var influence = _influences[i];
                // Each child is evaluated before its values are checked, even when its values go
                // unused.
                influence.Evaluate(grunt);

                if (influence.Torque != 0 && !torqueSet)
                {
                    // Example: children with torques 0, 1.5 and -4 give 1.5, since the flag stops
                    // further torque updates.
                    if (TorqueSelection == SelectionMethod.FirstNonZero)
                    {
                        Torque = influence.Torque;
                        torqueSet = true;
                    }
                    else if (TorqueSelection == SelectionMethod.Maximum)
                    {
                        // Magnitudes are compared and the sign is kept, so -3 beats 2 and the
                        // result is -3.
                        if (Math.Abs(influence.Torque) > Math.Abs(Torque))
                        {
                            Torque = influence.Torque;
                        }
                    }
                }
                
                if (influence.Force.IsNonZero && !forceSet)
                {
                    if (ForceSelection == SelectionMethod.FirstNonZero)
                    {
                        Force = influence.Force;
                        forceSet = true;
                    }
                    else if (ForceSelection == SelectionMethod.Maximum)
                    {
                        if (influence.Force > Force)
                        {
                            Force = influence.Force;
                        }
                    }
                }
                if (influence.FocusPosition != null && !focusSet)
                {
                    if (FocusSelection == SelectionMethod.FirstNonZero)
                    {
                        FocusPosition = influence.FocusPosition;
                        focusSet = true;
                    }
                    else if (FocusSelection == SelectionMethod.Maximum)
                    {
                        // Under Maximum the focus follows the child with the largest absolute
                        // torque; children with focus and torques 0.5 then -2 end with the second
                        // child's focus.
                        if (Math.Abs(influence.Torque) > maxTorque)
                        {
                            FocusPosition = influence.FocusPosition;
                            maxTorque = Math.Abs(influence.Torque);
                        }
                    }
                }

                // Breaking leaves later children unevaluated this pass; with any channel on
                // Maximum its flag never becomes true, and every child runs.
                if (torqueSet &&
                    forceSet != false &&
                    focusSet != false)
                {
                    break;
                }
            }
        }

        #endregion
    }
}
