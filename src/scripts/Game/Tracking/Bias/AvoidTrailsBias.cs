/*
 * Converts the trail vectors of a TrailsTracker into a non-negative cost grid. The grid is
 * recomputed when the object is built and again on each Updated event. Costs is null while the
 * tracker has no trails.
 */
using System;
using Vectrics;

namespace Horde.Game.Tracking.Bias
{
	public class AvoidTrailsBias : IBias
	{
		private TrailsTracker _source;
		private ScalarGrid _bias;
		public float AvoidStrength;

		public AvoidTrailsBias(TrailsTracker source, float avoidStrength)
		{
			AvoidStrength = avoidStrength;
			_source = source;
			_source.Updated += OnSourceUpdate;
			ComputeBias(_source.Trails);
		}
		
		public ScalarGrid Costs => _bias;

		private void OnSourceUpdate(Tracker c)
		{
			ComputeBias(_source.Trails);
		}

		private void ComputeBias(VectorGrid trails)
		{
			if (trails == null) {
				_bias = null;
				return;
			}
			// The grid is reused unless it no longer covers the trail region or its spacing
			// differs.
			if (_bias == null || !_bias.Region.Contains(trails.Region) || _bias.Spacing != trails.Spacing) {
				_bias = new ScalarGrid(trails.Region, trails.Spacing);
			}
			GridOps.VectorToScalar(trails, _bias, v => Math.Max(0f, AvoidStrength * v.Length));
		}
	}
}
