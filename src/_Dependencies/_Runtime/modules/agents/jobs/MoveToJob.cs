/*
 * Steers an agent toward a world position each frame by turning a 2D direction into a turn input
 * and a forward speed, pushing both into the entity's VisitorMotionModule and keeping the entity's
 * spatial cell in step with the transform. Start must run before Update or Stop, since it fetches
 * the motion module they use. Update first checks the distance to the target; within 0.4 units it
 * calls OnTargetReached, which marks the job done, fires the optional callback and turns toward
 * the look target. Stop neutralises motion, Pause makes arrival and cancel handling no-ops, and
 * Resume re-runs Start.
 */
using System;
using Assets.Scripts.Motion;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Visitors;
using UnityEngine;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
	public class MoveToJob : IPausableBehaviourJob
	{
		protected Vector3 _targetPosition;
		private MoveSpeed _speed;
		private bool _rotateToTarget;
		private Vector3 _lookTarget;
		private bool _paused;
		protected VisitorMotionModule _visitorMotion;
		protected Vector2D _force;
		protected float _torque;
		private Action _onTargetReached;
		protected bool _targetReached;
		protected float _distanceVarianceToTargetPosition; //when walk is at targetposition +- this distance, we are at the target position

		public MoveToJob(Vector3 moveTarget, MoveSpeed speed, Action targetReachedCallback = null, Vector3 lookTarget = default(Vector3))
		{
			_targetPosition = moveTarget;
			JobStarted = false;
			_paused = false;
			_speed = speed;
			// A zero look target, the default, means no final turn, so the world origin itself
			// cannot be used as a look target.
			_rotateToTarget = !lookTarget.Equals(Vector3.zero);
			_lookTarget = lookTarget;
			_onTargetReached = targetReachedCallback;
			_targetReached = false;
			_distanceVarianceToTargetPosition = 0.4f;
		}

		public string ForcedNextAnimation { get; set; }

		public bool JobStarted { get; set; }

		public bool DoneForced { get; set; }

		public virtual void Start(GameEntity entity, IAgentController animator)
		{
			_visitorMotion = entity.GetModule<VisitorMotionModule>();

			JobStarted = true;

		}

		protected virtual void OnMoveCanceled(IAgentController animator)//jump of like this so the animator doesn"t jump back to idle when walking order canceled
		{
			if (!_paused)
			{
				// Cancelling while paused leaves DoneForced unset, so a paused job is not treated
				// as finished.
				DoneForced = true;
			}
		}

		protected virtual void OnTargetReached(IAgentController animator)
		{
			if (!_paused)
			{
				_targetReached = true;

				if (_onTargetReached != null) _onTargetReached();//msg: "find action", depending on what job is next

				if (_rotateToTarget)
				{
					animator.LookAt(_lookTarget);
				}
			}
		}

		public virtual void Stop(GameEntity entity, IAgentController animator)
		{
			// Only an unfinished move counts as cancelled; motion is neutralised in either case.
			if (!_targetReached)
			{
				OnMoveCanceled(animator);
			}

			//stop motion
			_visitorMotion.Override(VisitorAnimatorState.Neutral.Direction, VisitorAnimatorState.Neutral.Velocity);
		}


		//"is" returns true when job is done (next job is started), ether by forced explicit order or based on some condition
		public virtual bool IsDone(GameEntity entity, IAgentController animator)
		{
			return DoneForced || _targetReached;
		}

		public virtual void Update(GameEntity entity, IAgentController animator, float dtime)
		{
			// Distance is measured in 3D, so height counts too: 0.3 units away horizontally and
			// 0.3 vertically gives about 0.42, which is not yet arrived.
			if (Vector3.Distance(animator.AAC.transform.position, _targetPosition) <= _distanceVarianceToTargetPosition)
			{
				OnTargetReached(animator);
			}
			else
			{
				// The direction is flattened to 2D before normalising; ModifyMotion sits between
				// computing and applying so subclasses can adjust _force and _torque.
				var targetDirection = (_targetPosition - animator.AAC.transform.position).V2().SafeNormalized();
				ComputeDirectedMotion(targetDirection, animator);

				ModifyMotion(animator);

				ApplyMotion(animator);
			}
		}

		protected virtual void ModifyMotion(IAgentController animator)
		{
			
		}

		protected void ComputeDirectedMotion(Vector2D targetDirection, IAgentController animator)
		{
			// A zero direction, when standing on the target in 2D, leaves the previous force and
			// torque unchanged.
			if (targetDirection == Vector2D.Zero)
			{
				return;
			}
			Vector2D currentDirection;
			var motionForward = animator.AAC.transform.forward.V2();
			currentDirection = motionForward.SafeNormalized();

			var normalizedCurrentDirectionvsTargetCos = targetDirection.Normalized();

			// With damping at 0, power is always 1, whatever the angle between the facing and the
			// target direction.
			var damping = 0f;
			var availablePower = 1f - damping;
			var power =
				CgMath.Saturate(availablePower + (damping * currentDirection.Dot(normalizedCurrentDirectionvsTargetCos)));

			var visitorSpeed = this._visitorMotion.Velocity;
			var visitorMaxSpeed = 1f;
			// The speed factor grows with current velocity: a velocity of 0.25 gives 0.1 + 0.5 =
			// 0.6 before saturation, and standing still gives 0.1.
			var speedModifier = (float)CgMath.Saturate(0.1f + Math.Sqrt((Math.Abs(visitorSpeed) / visitorMaxSpeed)));

			_force = normalizedCurrentDirectionvsTargetCos.Sized(
				CgMath.Clamp((power * speedModifier), 0, visitorMaxSpeed));

			const float arcMinAngle = 9f * CgMath.D2R;
			const float arcMaxAngle = 90f * CgMath.D2R;
			// The sign of this angle picks the turn direction; its absolute size, passed through
			// Linstep over the 9° to 90° range, scales the turn input.
			var angle = Angle.ConeAngleRadian(currentDirection, normalizedCurrentDirectionvsTargetCos);
			var dummyinput =
				targetDirection.Length *
				Math.Sign(angle) *					//to flip the direction (torque target as input)
				CgMath.Linstep(arcMinAngle, arcMaxAngle, Math.Abs(angle));

			_torque = dummyinput;
		}

		protected void ApplyMotion(IAgentController animator)
		{
			// Torque is normalised as an angle and clamped to a signed range; only the magnitude
			// of the force vector is passed on as speed.
			_visitorMotion.Override(CgMath.SaturateSigned(Angle.NormalizeRad(_torque)), _force.Length);

			var entity = _visitorMotion.Owner;
			var newCell = animator.AAC.transform.position.FromWorldToCell();

			// The spatial cell is updated only when the transform has crossed into a different
			// cell.
			if (newCell != entity.Spatial.Cell)
			{
				_visitorMotion.Owner.Spatial.MoveTo(newCell);
			}
		}

		#region IPausableBehaviourJob

		public void Pause(GameEntity entity, IAgentController controller)
		{
			if (!_paused)
			{
				_paused = true;
			}
		}

		public void Resume(GameEntity entity, IAgentController controller)
		{
			if (_paused)
			{
				_paused = false;
				// Resuming restarts the job, which fetches the motion module again and sets
				// JobStarted.
				Start(entity, controller);
			}
		}
		#endregion
	}
}
