/*
 * Shared per-target flow for pushes from outside. Evaluate clears the stored force and, unless the
 * target was passed to Ignore, fills it from the subclass's EvaluateAtPosition. Apply then hands
 * that force to the target as an external force at the target's own position. The force is a
 * single field per instance, so Evaluate and Apply must be paired for one target before the next
 * target is evaluated.
 */
using System;
using System.Collections.Generic;
using Horde.Game;
using Horde.Game.Influence.External;
using Vectrics;

namespace Horde.Game.Influence.External
{
	// Influences are small classes that are able to modify a grunt's body force and torque and the general game flow
	// without knowing the details about it.
	//

	public abstract class ExternalInfluence : IMovingObjectInfluence
	{
		private Vector2D _force;

		public delegate void GruntInfluenceHandler(Grunt grunt, Vector2D force);

		public abstract void Update(float dt);

		public event GruntInfluenceHandler GruntInfluenced = null;


		public int Mask;

		public Vector2D Force { get { return _force; } }
		/// <summary>
		/// External influences only push; they never turn a target.
		/// </summary>
		public float Torque { get { return 0; } }

		private List<IMovingObject> _ignoreList;

		public void Ignore(IMovingObject g)
		{
			if (_ignoreList == null) _ignoreList = new List<IMovingObject>();
			_ignoreList.Add(g);
		}

		public abstract Rectangle2D Bounds { get; }

		public bool IsInfluential { get { return Force.IsNonZero; } }

		public void Evaluate(IMovingObject target)
		{
			_force = Vector2D.Zero;

			if (_ignoreList == null || !_ignoreList.Contains(target))
			{
				_force = EvaluateAtPosition(target);
			}
		}

		public void Apply(IMovingObject target)
		{
			if (IsInfluential)
			{
				target.ApplyExternalForce(target.Position, this.Force);
			}
		}

		public abstract Vector2D EvaluateAtPosition(IPositionProvider sample);

		public abstract bool IsDone { get; }
	}
}
