/*
 * A turning influence whose Evaluate performs only the base reset, leaving zero force, zero torque
 * and no focus. A helper rates a grunt by the dot of its heading with the normalized snap delta
 * from a barricade's line.
 */
namespace Horde.Game.Influence.Internal
{
    using System;
    using Vectrics;

    public class TurnToDestructibleInfluence : InternalInfluence
    {
        #region Fields

        #endregion

        #region Constructors

        public TurnToDestructibleInfluence()
        {
        }

        #endregion

        #region Methods

        public override void Evaluate(IMovingObject grunt)
        {
            base.Evaluate(grunt);
        }

        private float RateContactCloseness(Grunt self, Barricade barr)
        {
            var delta = barr.Line.SnapDelta(self.Position);
            delta.Normalize();
            return delta.Dot(self.Direction);
        }

        #endregion
    }
}
