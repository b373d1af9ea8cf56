/*
 * Base grunt state that holds a lazily created list of internal influences. Each Update applies
 * them, counts elapsed time and moves the body's Z position toward the grunt's target height.
 * Transitions follow numeric priority: this state yields when its priority value is lower than the
 * other's, and SkipWhenQueued drops an incoming state whose value is higher. Start binds the grunt
 * and Stop unbinds it, so Active and every member that uses _grunt depend on being called between
 * the two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vectrics;
using Horde.Game.Influence.Internal;

namespace Horde.Game.Behavior
{
	public class GruntState : Grunt.IState
	{
		private const float UPWARD_Z_VELOCITY = 25.0f;
		
		/// <summary>
		/// Stays null until the first AddInfluence; Influences, FindInfluence and
		/// ApplyLocalInfluences treat null as empty.
		/// </summary>
		private List<IInternalInfluence> _localInfluences;
		private float _elapsed;
		
		protected Grunt _grunt;
		
		public GruntState()
		{
			
		}
		
		public virtual Grunt.StatePriority GetPriority(Grunt grunt, Grunt.IState other)
		{
			return Grunt.StatePriority.Default;
		}
		
		public virtual Grunt.StateTransitionType Transition
		{
			get { return Grunt.StateTransitionType.Stop; }
		}
		
		public IEnumerable<IInternalInfluence> Influences
		{
			get
			{
				if (_localInfluences == null)
					return Enumerable.Empty<IInternalInfluence>();
				
				return _localInfluences;
			}
		}

		/// <summary>
		/// Finds an influence anywhere in the tree
		/// </summary>
		/// <returns>
		/// An influence or 'null'
		/// </returns>
		/// <typeparam name='T'>
		/// Type of influence to look for while traversing tree.
		/// </typeparam>
		public T FindInfluence<T>() where T : IInternalInfluence
		{
			if (_localInfluences == null)
				return default(T);
		
			T influence = _localInfluences.OfType<T>().FirstOrDefault();
			if (influence != null)
				return influence;
			
			// Direct matches win; only then are compound influences searched, in list order,
			// returning the first hit from their own FindInfluence.
			var compoundInfluences = _localInfluences.OfType<Influence.Internal.Structural.CompoundInfluence>();
			foreach (var compound in compoundInfluences)
			{
				influence = compound.FindInfluence<T>();
				if (influence != null)
					return influence;
			}
			
			return default(T);
		}

		public void AddInfluence(IInternalInfluence infl)
		{
			if (_localInfluences == null)
			{
				_localInfluences = new List<IInternalInfluence>();
			}
			
			_localInfluences.Add(infl);
		}
		
		public void RemoveInfluence(IInternalInfluence infl)
		{
			if (_localInfluences != null)
				_localInfluences.Remove(infl);
		}
		
		public void ClearInfluences()
		{
			_localInfluences.Clear();
		}
		
		public float ElapsedTime
		{
			get { return _elapsed; }
		}

		public bool Active
		{
			get { return _grunt != null; }
		}

		/// <summary>
		/// Positive when the body is above its target height.
		/// </summary>
		protected float FallDistance
		{
			get
			{
				float actualZ = _grunt.Body.ZPosition;
				float targetZ = _grunt.TargetZPosition;
				float difference = actualZ - targetZ;
				return difference;
			}
		}
		
		protected virtual float GetZVelocity()
		{
			// Above target the speed is the body's velocity length; at or below it the speed is a
			// fixed 25 per second, so with dt 0.1 Z moves up to 2.5 per update.
			return FallDistance > 0 ? _grunt.Body.Velocity.Length : UPWARD_Z_VELOCITY;
		}

		public virtual void Start(Grunt grunt)
		{
			_grunt = grunt;
			_elapsed = 0.0f;
		}
		
		public virtual void Stop ()
		{
			// Overrides that still need _grunt must do that work before calling this.
			_grunt = null;
		}
		
		public virtual Grunt.StateTransition TransitionsTo(Grunt.IState other)
		{
			// default is to transition on priority
			
			if ((int)this.GetPriority(_grunt, other) < (int)other.GetPriority(_grunt, this))
				return new Grunt.StateTransition(this.Transition, other);
			
			// Equal priorities keep the current state.
			return Grunt.StateTransition.None;
		}
		
		// Decide whether to queue or drop another state
		public virtual bool SkipWhenQueued(Grunt grunt, Grunt.IState other)
		{
			// Uses the stored _grunt, not the passed grunt, for both lookups.
			return (int)other.GetPriority(_grunt, this) > (int)this.GetPriority(_grunt, other);
		}
		
		private void ApplyLocalInfluences()
		{
			if (_localInfluences == null)
				return;
			
			foreach (IInternalInfluence infl in _localInfluences)
			{
				// Each influence is evaluated and applied before the next one is evaluated.
				infl.Evaluate(_grunt);
				infl.Apply(_grunt);
			}
		}
		
		public virtual void Update(float dt)
		{
			ApplyLocalInfluences();
			
			_elapsed += dt;
			// Influences run before time and Z advance, so they see ElapsedTime from the previous
			// update.
			_grunt.Body.ZPosition = CgMath.Towards(_grunt.Body.ZPosition, _grunt.TargetZPosition, dt * GetZVelocity());
		}

		public virtual bool CanFallDown()
		{
			return true;
		}
		
		public virtual bool CanBePushed()
		{
			return true;
		}

		public virtual bool CanAutoAttack()
		{
			return true;
		}
		
		public virtual Grunt.Vulnerability CanBeTargeted()
		{
			return Grunt.Vulnerability.Normal;
		}
	}
}
