using System;
using System.Linq;
using System.Collections.Generic;
using Vectrics;

namespace Horde.Simulation
{
	/// <summary>
	/// Set of simulation operations are used in various stages of simulation.
	/// </summary>
	public static class SimOps
	{
		public const float EPSILON = 0.0001f;
		
		/// <summary>
		/// Advances both position and time of rigid bodies in simulation. On the way
		/// updates contacts and resolves any collisions.
		/// 
		/// It uses continuous time steps. Bodies that collide will resume simulation from
		/// the point of contact.
		/// </summary>
		/// <param name='target'>
		/// Simulation target that will be updated.
		/// </param>
		/// <param name='step'>
		/// Time step.
		/// </param>
		public static void IntegrateContinious(ISimulationTarget target, float step)
		{
			// Start up the bodies
			foreach (Body b in target.Bodies)
				b.StartTimeStep(step);
			
			// collect CCD contacts
			foreach (Contact c in target.Contacts)
			{
				// Only contacts whose CCD() returns true enter the collision queue.
				if (c.CCD())
					_pendingCollisions.Add(c);
			}
			
			while (_pendingCollisions.Count > 0)
			{
				// Picks the smallest CollisionTime. On a tie, the contact earlier in the list is
				// kept.
				Contact earliest =
					_pendingCollisions.Aggregate((Contact next, Contact c) =>
					{
						return (next != null && next.CollisionTime <= c.CollisionTime) ? next : c;
					});
				
				_pendingCollisions.Remove(earliest);
				
				// Bodies are moved to the contact moment before Collide, so the response uses the
				// positions at impact.
				earliest.StepToCollisionTime();
				earliest.Collide();
				
				// Collide changes both bodies' motion, so their other CCD contacts are queued
				// again. The Contains checks prevent duplicates. The loop ends only when no
				// requeued contact reports CCD.
				foreach (Contact c in earliest.Body.Contacts)
				{
					if (c != earliest && c.CCD() && !_pendingCollisions.Contains(c))
						_pendingCollisions.Add(c);
				}
				
				foreach (Contact c in earliest.Other.Contacts)
				{
					if (c != earliest && c.CCD() && !_pendingCollisions.Contains(c))
						_pendingCollisions.Add(c);
				}
			}
			
			// move bodies to the end of time step
			foreach (Body b in target.Bodies)
				b.FinishTimeStep();
			
			// resolve intersections after all body movements have proceeded
			foreach (Contact c in target.Contacts)
			{
				if (c.IsIntersecting())
					c.ResolveIntersection();
			}
			
			// Contacts are refreshed last, so the next step sees pairs for the new positions.
			target.UpdateContacts();
		}
		
		/// <summary>
		/// step is unused; the parameter exists so this matches SimStage.
		/// </summary>
		internal static void Prepare(ISimulationTarget target, float step)
		{
			foreach (Body b in target.Bodies)
				b.ClearForces();
		}
		
		internal static void IntegrateConstraint(ISimulationTarget target, float step)
		{
			// Start up the bodies and move them to the end of time step
			foreach (Body b in target.Bodies)
			{
				b.StartTimeStep(step);
				b.FinishTimeStep();
			}
			
			foreach (Contact c in target.Contacts)
			{
				if (c.IsIntersecting())
					c.ResolveIntersection();
			}
			
			target.UpdateContacts();
		}
		
		internal static void IntegrateSimple(ISimulationTarget target, float step)
		{
			// Start up the bodies and move them to the end of time step
			foreach (Body b in target.Bodies)
			{
				b.StartTimeStep(step);
				b.FinishTimeStep();
			}
			
			foreach (Contact c in target.Contacts)
			{
				if (c.IsIntersecting())
				{
					// Unlike IntegrateConstraint, this also applies a collision response after
					// separating the bodies.
					c.ResolveIntersection();
					
					c.Collide();
				}
			}
			
			target.UpdateContacts();
		}
		
		internal static void IntegrateNoCollision(ISimulationTarget target, float step)
		{
			// Start up the bodies and move them to the end of time step
			foreach (Body b in target.Bodies)
			{
				b.StartTimeStep(step);
				b.FinishTimeStep();
			}
			
			target.UpdateContacts();
		}
		
		
		/// <summary>
		/// Applies the drag.
		/// </summary>
		/// <param name='target'>
		/// Target.
		/// </param>
		/// <param name='step'>
		/// Step.
		/// </param>
		public static void ApplyDrag(ISimulationTarget target, float step)
		{
			foreach (Body b in target.Bodies)
			{
				// Speed drops by drag * step and stops at zero. For example, speed 10 with drag 50
				// and step 0.02 gives speed 9.
				b.Velocity = CgMath.Towards(b.Velocity, Vector2D.Zero, b.GetLinearDrag(step) * step);
				// attempt to make sure the angular velocity never goes beyond zero
				b.AngularVelocity = CgMath.Towards(b.AngularVelocity, 0, b.GetAngularDrag(step) * step);
			}
		}
		
		/// <summary>
		/// Applies the collision penalty forces.
		/// </summary>
		/// <param name='target'>
		/// Target.
		/// </param>
		/// <param name='step'>
		/// Step.
		/// </param>
		public static void ApplyContactForces(ISimulationTarget target, float step)
		{
			foreach (Contact c in target.Contacts)
			{
				c.ApplyPenaltyForces();
			}
		}
		
		/// <summary>
		/// One queue is shared by every target, so IntegrateContinious must not run concurrently or
		/// re-entrantly. The while loop empties it before returning.
		/// </summary>
		private static List<Contact> _pendingCollisions = new List<Contact>();
	}
}
