/*
 * Attaches a rating to an influence and gathers rated influences under a selector.
 * RatedInfluenceDecorator forwards Evaluate, Apply and all results to the wrapped influence
 * unchanged, and Rate returns its RatingFunc's value for a grunt. RatingSelector holds a list of
 * rated children, a threshold and a current best child. Its Apply and result properties defer to
 * that child and report nothing while it is null.
 */
namespace Horde.Game.Influence.Internal.Structural
{
    using System.Collections.Generic;
    using System.Linq;
    using Vectrics;

    public class RatedInfluenceDecorator : IRatedInternalInfluence
    {
        public delegate float RatingFunc(Grunt grunt);

        #region Fields

        private IInternalInfluence _wrapped;
        private RatingFunc _metric;

        #endregion

        #region Constructors

        public RatedInfluenceDecorator(IInternalInfluence wrappedInfluence, RatingFunc metric)
        {
            _wrapped = wrappedInfluence;
            _metric = metric;
        }

        #endregion

        #region Properties

        public RatingFunc Metric
        {
            get { return _metric; }
            set { _metric = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Invokes the metric directly, so a null metric throws NullReferenceException; virtual so
        /// subclasses can supply their own rating.
        /// </summary>
        public virtual float Rate(Grunt grunt)
        {
            return _metric.Invoke(grunt);
        }

        /// <summary>
        /// Forwarding both Apply and Evaluate lets the wrapper stand wherever the wrapped influence
        /// was used.
        /// </summary>
        public void Apply(IMovingObject grunt)
        {
            _wrapped.Apply(grunt);
        }

        public void Evaluate(IMovingObject grunt)
        {
            _wrapped.Evaluate(grunt);
        }

        public Vector2D? FocusPosition
        {
            get { return _wrapped.FocusPosition; }
        }

        public Vector2D Force
        {
            get { return _wrapped.Force; }
        }

        public float Torque
        {
            get { return _wrapped.Torque; }
        }

        #endregion
    }

    public class RatingSelector : IInternalInfluence
    {
        #region Fields

        private List<IRatedInternalInfluence> _influences;
        /// <summary>
        /// Current best child; while null the selector reports zero force, zero torque and no
        /// focus.
        /// </summary>
        private IInternalInfluence _best;
        /// <summary>
        /// Stays at float.MinValue, the lowest float, unless the second constructor sets it.
        /// </summary>
        private float _threshold = float.MinValue;

        #endregion

        #region Constructors

        public RatingSelector(params IRatedInternalInfluence[] childInfluences)
        {
            _influences = childInfluences.ToList();
        }

        public RatingSelector(float threshold, params IRatedInternalInfluence[] childInfluences)
        {
            _threshold = threshold;
            _influences = childInfluences.ToList();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the live list, so changes through it affect the selector.
        /// </summary>
        public IList<IRatedInternalInfluence> Influences
        {
            get { return _influences; }
        }

        #endregion

        #region Methods

        public void Evaluate(IMovingObject grunt)
        {
            _best = null;

            if (_best != null)
            {
                _best.Evaluate(grunt);
            }
        }

        /// <summary>
        /// Applies only the best child, so other children never act on the body through the
        /// selector.
        /// </summary>
        public void Apply(IMovingObject grunt)
        {
            if (_best != null)
            {
                _best.Apply(grunt);
            }
        }

        public Vector2D? FocusPosition
        {
            get { return _best != null ? _best.FocusPosition : null; }
        }

        public Vector2D Force
        {
            get { return _best == null ? Vector2D.Zero : _best.Force; }
        }

        public float Torque
        {
            get { return _best == null ? 0 : _best.Torque; }
        }

        #endregion
    }
}
