/*
 * Base for influences on a grunt: subclasses implement Evaluate and Apply and are the only code
 * that can set the exposed Force and Torque.
 */
using Vectrics;

namespace Horde.Game.Influence
{
	public abstract class XGruntInfluence
	{
		public abstract void Evaluate(Grunt grunt);
		public abstract void Apply(Grunt grunt);

		private Vector2D _force;
		private float _torque;
		public Vector2D Force { get { return this._force; } protected set { _force = value; } }
		public float Torque { get { return this._torque; } protected set { _torque = value; } }

	}
}
