using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using kime;
using Vectrics;
using Horde.Game.Influence.Internal;

namespace Horde.Game
{
	// An autonomous game object with a body, a velocity and arbitary states (like Walking, Jumping, Attacking...)
	//
	public class Grunt : IMovingObject
	{
		public delegate void TickHandler(Grunt grunt, float timeStep);

		public delegate void StateChangeHandler(Grunt grunt, IState prev, IState next, StateTransitionType type);

		public interface IState
		{
			// The priority of this state, in relation to another state.
			StatePriority GetPriority(Grunt grunt, IState other);

			// What kind of transition is this state want to create when it is removed as current state
			StateTransitionType Transition { get; }

			T FindInfluence<T>() where T : IInternalInfluence;

			void AddInfluence(IInternalInfluence infl);

			void RemoveInfluence(IInternalInfluence infl);

			// Called when this state is chosen as new current state
			void Start(Grunt grunt);

			// Called when the state is about to be changed
			void Stop();

			// Called before the state is being added to the pending list. This is to clean up unimportant states
			// while another one is running
			bool SkipWhenQueued(Grunt grunt, IState other);

			// Ask the state if now is the proper time to transit to another state.
			// This is to have refined transitions, instead of simple priorities at the grunt's control
			StateTransition TransitionsTo(IState other);

			// Called at each game update of the owner grunt
			void Update(float dt);

			// Called when the grunt is being pushed by an external influence
			bool CanBePushed();

			// Called when the grunt is requested as a target to attack (by a Move for example)
			Vulnerability CanBeTargeted();

			// Called when the grunt has fallen down while walking/flying.
			bool CanFallDown();

			// Called when the grunt can "auto-attack"
			bool CanAutoAttack();
		}

		// Tag that can be set and read freely
		public object Tag;

		public event TickHandler Ticked;

		public event StateChangeHandler StateChanged;

		public struct StateTransition
		{
			public static StateTransition None = new StateTransition(StateTransitionType.None, null);

			public StateTransitionType Type;

			public IState Next;

			public StateTransition(StateTransitionType type, IState next)
			{
				this.Type = type;
				this.Next = next;
			}
		}

		public enum StateTransitionType
		{
			None = 0,
			Stop = 1,
			Suspend = 2,
		}

		public enum StatePriority
		{
			None = 0,
			Low = 1,
			Default = 2,
			High = 3,
			Ultra = 4,
		}

		private Body _body;

		private Vector2D _position, _direction;

		public Body Body { get { return _body; } }

		public Vector2D Position { get { return _body == null ? _position : _body.Position; } }
		public float RotationRadian { get { return _body.RotationRadian; } }

		public Vector2D Direction { get { return _body == null ? _direction : _body.Direction; } }

		[Flags]
		public enum IgnoreExternalFlags
		{
			None = 0,
			State = 1,
			Global = 2,
			Matching = 4
		}

		public enum Vulnerability
		{
			None = 0,
			Normal = 1,
			Exposed = 2,
			Defenseless = 3
		}


		private IgnoreExternalFlags _ignoreExternal;

		// Ignores external forces as long as this boolean remains on
		// between internal updates (lasts a frame)
		public IgnoreExternalFlags IgnoreExternal { get { return _ignoreExternal; } set { _ignoreExternal = value; } }

		private Vector2D? _focusPosition;

		public Vector2D? FocusPosition { get { return _focusPosition; } }

		private IState _state;

		public IState State { get { return _state; } }

		private List<IState> _pendingStates = new List<IState>();

		private Stack<IState> _suspendedStates = new Stack<IState>();

		private World _world;

		public World World { get { return _world; } }

		public bool HasState<T>() where T : class, IState
		{
			if (_state as T != null)
			{
				return true;
			}

			return _pendingStates.OfType<T>().Any() || _suspendedStates.OfType<T>().Any();
		}

		/// <summary>
		/// Order is current state, then suspended states from the top of the stack, then pending
		/// states in queue order. StateAs uses the same order.
		/// </summary>
		public IEnumerable<T> StatesOfType<T>() where T : class, IState
		{
			T current = _state as T;

			if (current != null)
				yield return current;

			foreach (var state in _suspendedStates.OfType<T>())
				yield return state;

			foreach (var state in _pendingStates.OfType<T>())
				yield return state;
		}

		/// <summary>
		/// The body must not be null. Body.Tag is pointed back at this grunt, and the initial state
		/// starts at once.
		/// </summary>
		public Grunt(Body body, World world, IState state)
		{
			this._body = body;
			this._body.Tag = this;
			this._state = state;
			this._world = world;


			this._state.Start(this);
		}

		public T StateAs<T>() where T : class, IState
		{
			T ret = _state as T;
			if (ret != null) return ret;

			ret = _suspendedStates.OfType<T>().FirstOrDefault();
			if (ret != null) return ret;

			return _pendingStates.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Position and Direction are cached so they stay readable after the body is released.
		/// Members that use _body directly must not be called after this.
		/// </summary>
		public void Destroy()
		{
			if (_state != null)
			{
				this._state.Stop();
				this._state = null;
			}

			// conserve last valid position
			_position = _body.Position;
			_direction = _body.Direction;

			this._body = null;
			this._world = null;
		}

		// Queue a state to run right now or when it has the priority over the
		// current state
		public void QueueState(IState state, bool warnIfStateTypeNotUnique = true)
		{
			// This only writes a warning. The duplicate is still queued.
			if (warnIfStateTypeNotUnique)
			{
				for (int i = 0; i < _pendingStates.Count; ++i)
				{
					if (_pendingStates[i].GetType() == state.GetType())
					{
						Debug.WriteLine("[Grunt][Warning] Several states queued with same type");
						break;
					}
				}
			}

			// Walks backwards so RemoveAt does not shift entries that are still unvisited. Start
			// followed by Stop gives a skipped state its teardown even though it never ran.
			for (int i = _pendingStates.Count - 1; i >= 0; --i)
			{
				if (_pendingStates[i].SkipWhenQueued(this, state))
				{
					// HACK: work around FSM API problem, we just want to destroy the state
					_pendingStates[i].Start(this);
					_pendingStates[i].Stop();
					_pendingStates.RemoveAt(i);
				}
			}

			// Queue the state to enable it when it has the priority
			_pendingStates.Add(state);

			// Runs with dt 0, so a state with priority can take over immediately.
			UpdateState();
		}

		public void UpdateState()
		{
			UpdateState(0);
		}

		private bool _needsUpdate, _updating = false;

		/// <summary>
		/// Re-entrant calls, such as a state queuing another from Start or Update, only set
		/// _needsUpdate. The outer loop then repeats until a pass makes no transition, and each
		/// pass calls Update with the same dt.
		/// </summary>
		private void UpdateState(float dt)
		{
			_needsUpdate = true;
			if (_updating) return;
			_updating = true;


			// Flags are snapshotted so the scene is refreshed only if a state changed them during
			// this update.
			int beforeFlags = _body.Flags;

			// loop to take into account the potential state
			// changes and make them up-to-date
			while (_needsUpdate)
			{
				_needsUpdate = false;

				StateTransition transition = GetNextState();

				// Transit to the next state if any
				if (transition.Type != StateTransitionType.None)
				{
					// Handlers run before the old state is stopped and the new one started.
					if (StateChanged != null)
					{
						StateChanged(this, _state, transition.Next, transition.Type);
					}

					_state.Stop();
					if (transition.Type == StateTransitionType.Suspend)
					{
						// A Stop transition drops the old state. A Suspend transition keeps it on
						// the stack so GetNextState can resume it later.
						_suspendedStates.Push(_state);
					}

					_state = transition.Next;
					_state.Start(this);
				}


				// Update the current state
				_state.Update(dt);
			}

			// force body's position to be updated in physics before going into scene-query
			if (_body.Flags != beforeFlags)
			{
				_world.ForceSceneUpdate(this);
			}

			_updating = false;
		}

		/// <summary>
		/// The current state decides through TransitionsTo. The head of the pending queue is tried
		/// first. The top suspended state is tried only if there is no pending state or the head
		/// was refused. A chosen state is removed from its collection.
		/// </summary>
		private StateTransition GetNextState()
		{
			StateTransition ret = StateTransition.None;

			// try transiting to a pending state first
			if (_pendingStates.Count > 0)
			{
				ret = _state.TransitionsTo(_pendingStates[0]);
			}

			if (ret.Type != StateTransitionType.None)
			{
				_pendingStates.RemoveAt(0);
				return ret;
			}

			if (_suspendedStates.Count > 0)
			{
				ret = _state.TransitionsTo(_suspendedStates.Peek());
			}

			if (ret.Type != StateTransitionType.None)
			{
				_suspendedStates.Pop();
			}
			return ret;
		}

		public IEnumerable<Body> QueryBodiesInRange(float minRange, float maxRange, float coneAngleDegree)
		{
			foreach (var candidate in _world.Scene.Query<Body>(Position, maxRange, (int)WorldScene.Layer.Bodies))
			{
				// is it in the range?
				if (candidate.Position.Distance(Position) < minRange)
				{
					continue;
				}



				// is it in the attack angle?
				var angle = Vectrics.Angle.ConeAngleDegree(candidate.Position - Position, Direction);
				// The absolute angle is compared, so coneAngleDegree applies on either side of
				// Direction.
				if (Math.Abs(angle) > coneAngleDegree)
				{
					continue;
				}

				yield return candidate;
			}
		}

		public void ApplyForce(Vector2D force)
		{
			_body.ApplyForce(_body.Center, force);
		}

		/// <summary>
		/// External pushes go through only when the current state allows pushing. ApplyForce and
		/// ApplyImpulse skip this check.
		/// </summary>
		public void ApplyExternalForce(Vector2D pos, Vector2D force)
		{
			if (_state.CanBePushed())
			{
				_body.ApplyExternalForce(pos, force);
			}
		}

		public void ApplyImpulse(Vector2D impulse)
		{
			_body.ApplyLinearImpulse(_body.Center, impulse);
		}

		public void ApplyAngularImpulse(float impulse)
		{
			_body.ApplyAngularImpulse(impulse);
		}

		public void ApplyImpulse(Vector2D pos, Vector2D impulse)
		{
			_body.ApplyLinearImpulse(pos, impulse);
		}

		public void ApplyExternalImpulse(Vector2D pos, Vector2D impulse)
		{
			if (_state.CanBePushed())
			{
				_body.ApplyExternalLinearImpulse(pos, impulse);
			}
		}

		public void ApplyTorque(float torque)
		{
			_body.ApplyTorque(torque);
		}

		public void ApplyFocus(Vector2D? pos)
		{
			this._focusPosition = pos;
		}

		/// <summary>
		/// Focus is cleared every tick, so ApplyFocus must be called each frame for it to hold.
		/// IgnoreExternal reaches the body before the states update. Ticked fires after them.
		/// </summary>
		internal void Update(float timeStep)
		{
			this._focusPosition = null;
			_body.IgnoreExternal = _ignoreExternal != IgnoreExternalFlags.None;

			UpdateState(timeStep);

			if (Ticked != null)
				Ticked(this, timeStep);
		}

		// Influences ought to be applied on their owning game
		// object after the internal iterations/updates
		internal void LateUpdate(float timeStep)
		{
			// The body's accumulator is moved here and reset, so ExternalImpulse holds only the
			// last frame's total.
			this.ExternalImpulse = _body.ExternalImpulseAccu;
			this._body.ExternalImpulseAccu = Vector2D.Zero;
			this._body.IgnoreExternal = _ignoreExternal != IgnoreExternalFlags.None;
		}

		public BodyDesc Description
		{
			get { return _body.Description as BodyDesc; }
			set
			{
				_body.ChangeDescription(value, true);
				_world.ForceSceneUpdate(this);
			}
		}

		public Vector2D ExternalImpulse;


		public int Flags
		{
			get { return _body.Flags; }
			set
			{
				// The scene is refreshed only on a real change.
				if (this.Flags != value)
				{
					_body.Flags = value;
					_world.ForceSceneUpdate(this);
				}
			}
		}
		public float TargetZPosition;
	}

}
