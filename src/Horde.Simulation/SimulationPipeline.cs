using System;
using System.Collections.Generic;
using System.Linq;

namespace Horde.Simulation
{
	/// <summary>
	/// An algorithm for simulating bodies. The implementation may use
	/// fixed or variable time steps, it may do collision detection and resolution,
	/// or do it using constraints…
	/// </summary>
	public class SimulationPipeline
	{
		/// <summary>
		/// The SimOps stages match this signature.
		/// </summary>
		public delegate void SimStage(ISimulationTarget target, float dt);
		
		public bool FixedTimeStep
		{
			get { return _fixedTimeStep; }
			set { _fixedTimeStep = value; }
		}
		
		public float TimeStep
		{
			get { return _timeStep; }
			set { _timeStep = value; }
		}
		
		public float UnprocessedTime
		{
			get { return _timeLag; }
			set { _timeLag = value; }
		}
		
		public float TimeLagHardcap
		{
			get { return _timeLagHardcap; }
			set { _timeLagHardcap = value; }
		}
		
		/// <summary>
		/// Each step invokes the stages in list order.
		/// </summary>
		public List<SimStage> Stages
		{
			get { return _stages; }
			set { _stages = value; }
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Horde.Simulation.SimulationPipeline"/> class.
		/// </summary>
		public SimulationPipeline()
		{
			
		}
	
		/// <summary>
		/// Advances the simulation.
		/// </summary>
		/// <param name='target'>
		/// Target that will be simulated.
		/// </param>
		/// <param name='deltaTime'>
		/// Time since last advance in seconds.
		/// </param>
		public void Advance(ISimulationTarget target, float deltaTime)
		{
			// The default hardcap is 0.066 s, and time beyond it is dropped rather than simulated.
			// For example, a 0.2 s frame starting with no lag is clamped to 0.066.
			_timeLag = Math.Min(_timeLag + deltaTime, _timeLagHardcap);
			// TimeStep starts at 0 and must be set above zero; otherwise the loop below never
			// ends. With step 0.02 and lag 0.05, two fixed steps run and 0.01 is carried over.
			if (_timeLag > _timeStep)
			{
				while(_timeLag >= _timeStep)
				{
					_timeLag -= _timeStep;
					foreach (SimStage stage in _stages)
					{
						stage.Invoke(target, _timeStep);
					}
				}
			}
			else
			{
				// Lag at or below one step is simulated at once as a single variable step. For
				// example, lag 0.01 runs the stages once with dt 0.01, and the lag is then reset.
				foreach (SimStage stage in _stages)
				{
					stage.Invoke(target, _timeLag);
				}
				
				_timeLag = 0;
			}
		}
		
		#region Backing fields
		
		private bool _fixedTimeStep = true;
		private float _timeStep;

		private float _timeLag = 0;
		private float _timeLagHardcap = 0.066f;
		
		private List<SimStage> _stages = new List<SimStage>();
		
		#endregion
	}
}
