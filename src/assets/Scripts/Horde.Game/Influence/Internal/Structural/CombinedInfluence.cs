/*
 * Sums several child influences. Evaluate runs every child in list order, adds up their forces and
 * torques, and takes the focus position from the first child that reports one. Children are only
 * evaluated here; Apply on the combined result pushes the totals into the body.
 */
namespace Horde.Game.Influence.Internal.Structural
{
    using System.Collections.Generic;
    using System.Linq;
    using Vectrics;

    public class CombinedInfluence : InternalInfluence
    {
        #region Fields

        private List<IInternalInfluence> _influences;

        #endregion

        #region Constructors

        public CombinedInfluence(params IInternalInfluence[] childInfluences)
        {
            _influences = childInfluences.ToList();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the live list, so children added through it take part in later evaluations.
        /// </summary>
        public IList<IInternalInfluence> Influences
        {
            get { return _influences; }
        }

        #endregion

        #region Methods

        public override void Evaluate(IMovingObject grunt)
        {
            base.Evaluate(grunt);
            foreach (IInternalInfluence influence in _influences)
            {
                influence.Evaluate(grunt);

                Force += influence.Force;
                Torque += influence.Torque;
                // A focus that is already set is never replaced, so list order decides which
                // child's focus wins.
                if (influence.FocusPosition != null && FocusPosition == null)
                {
                    FocusPosition = influence.FocusPosition;
                }
            }
        }

        #endregion
    }
}
