/*
 * Wraps another influence together with a predicate on a Grunt. Its force, torque and focus read
 * through to the wrapped influence only while the _evaluated flag is true. Otherwise they report
 * zero force, zero torque and no focus.
 */
namespace Horde.Game.Influence.Internal.Structural
{
    using Vectrics;

    public class ConditionalInfluenceDecorator : IInternalInfluence
    {
        /// <summary>
        /// Type of the predicate stored by the decorator.
        /// </summary>
        public delegate bool ConditionalPredicate(Grunt grunt);

        #region Fields

        private IInternalInfluence _wrapped;
        /// <summary>
        /// Gate for all three result properties; while false they read as zero or null.
        /// </summary>
        private bool _evaluated;
        private ConditionalPredicate _condition;

        #endregion

        #region Constructors

        public ConditionalInfluenceDecorator(IInternalInfluence wrappedInfluence, ConditionalPredicate condition)
        {
            _wrapped = wrappedInfluence;
            _condition = condition;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or replaces the stored predicate.
        /// </summary>
        public ConditionalPredicate Metric
        {
            get { return _condition; }
            set { _condition = value; }
        }

        #endregion

        #region Methods

        public void Apply(IMovingObject grunt)
        {
        }

        public void Evaluate(IMovingObject grunt)
        {
        }

        public Vector2D? FocusPosition
        {
            get { return _evaluated ? _wrapped.FocusPosition : null; }
        }

        public Vector2D Force
        {
            get { return _evaluated ? _wrapped.Force : Vector2D.Zero; }
        }

        public float Torque
        {
            get { return _evaluated ? _wrapped.Torque : 0; }
        }

        #endregion
    }
}
