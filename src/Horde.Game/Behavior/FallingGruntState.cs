/*
 * Grunt state for dropping to the target height. It swaps the body to FallingBody, ignores
 * external State input, and drives the Z speed itself while above target. The speed gain shrinks
 * as it nears TERMINAL_VELOCITY, and the state ends within STOP_FALL_DISTANCE.
 */
using Horde.Simulation;

namespace Horde.Game.Behavior
{
	public class FallingGruntState : GruntState
	{
		public const float TERMINAL_VELOCITY = 25.0f;
		public const float GRAVITY = 25.0f;
		public const float START_FALL_DISTANCE = 1.2f;
		public const float STOP_FALL_DISTANCE = 0.1f;
		private float _fallSpeed = 0.0f;

		private BodyDesc _original;

		public FallingGruntState() : base()
		{
			
		}

		public float FallSpeed
		{
			get { return _fallSpeed; }
		}

		public override Grunt.StatePriority GetPriority(Grunt grunt, Grunt.IState other)
		{
			return Grunt.StatePriority.Ultra;
		}

		public override void Start(Grunt grunt)
		{
			base.Start(grunt);

			_original = grunt.Description;
			_grunt.Body.ChangeDescription(BodyDescriptions.FallingBody, true);
			_grunt.IgnoreExternal |= Grunt.IgnoreExternalFlags.State;
		}
		
		protected override float GetZVelocity()
		{
			float defaultSpeed = base.GetZVelocity();
			// Above target the accumulated fall speed is used; otherwise the base speed applies.
			return FallDistance > 0 ? _fallSpeed : defaultSpeed;
		}

		public override void Update(float dt)
		{
			// The ratio to terminal velocity is squared on the next line, so the gain reaches zero
			// at 25: from rest with dt 0.1 the speed rises by 2.5, and at half speed by 1.875.
			float v_squared = _fallSpeed / TERMINAL_VELOCITY;
			_fallSpeed += (TERMINAL_VELOCITY / 1.0f)*(1 - v_squared*v_squared) * dt;

			base.Update(dt);
		}

		public override void Stop()
		{
			_grunt.Body.ChangeDescription(_original, false);
			_grunt.IgnoreExternal &= ~Grunt.IgnoreExternalFlags.State;
			
			base.Stop();
		}

		public override Grunt.StateTransition TransitionsTo(Grunt.IState other)
		{
			// Leaves for any offered state once the body is at most 0.1 above target, including
			// when it is below.
			if (FallDistance <= STOP_FALL_DISTANCE)
			{
				return new Grunt.StateTransition(this.Transition, other);
			}

			return base.TransitionsTo(other);
		}
		
		public override bool CanBePushed()
		{
			return false;
		}

		public override bool CanAutoAttack()
		{
			return false;
		}
	}
}
