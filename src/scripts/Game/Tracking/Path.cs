/*
 * Stores a polyline of positions and snaps points onto it, reporting the closest point on any
 * segment and the distance still to travel along the line to its last node. Directions gives, for
 * each node, the unit direction from the previous node.
 */
using System.Collections.Generic;
using System.Linq;
using Vectrics;

namespace Horde.Game
{
	public class Path
	{
		public struct SnapResult
		{
			public Vector2D Position;
			public Vector2D AheadPosition;
			public float DistanceToPath;
			public float DistanceToGoal;
			public int NodeIndex;
		}

		public class DirectionIndexer
		{
			private Path _path;

			public DirectionIndexer(Path path)
			{
				_path = path;
			}

			public Vector2D this[int index] {
				get {
					var curr = _path.Nodes[index];
					var prev = (index > 0) ? (_path.Nodes[index - 1]) : curr;
					return (curr - prev).SafeNormalized();
				}
			}
		}
		
		private DirectionIndexer _dirIndexer = null;
		public DirectionIndexer Directions {
			get {
				if (_dirIndexer == null)
					_dirIndexer = new DirectionIndexer(this);
				return _dirIndexer;
			}
		}

		public List<Vector2D> Nodes = new List<Vector2D>();

		/// <summary>
		/// Empty paths return a default result, and a single node is its own snap point. Otherwise
		/// the closest segment wins, with ties kept by the earlier segment, and NodeIndex is that
		/// segment's start. Example: nodes (0,0), (10,0), (10,10) and pos (4,3) snap to (4,0) at
		/// distance 3, NodeIndex 0, DistanceToGoal 6 + 10 = 16.
		/// </summary>
		public SnapResult SnapToPath(Vector2D pos)
		{
			var result = new SnapResult();
			if (Nodes.Count == 0) {
				return result;
			}
			result.Position = Nodes[0];
			result.DistanceToPath = Nodes[0].Distance(pos);
			if (Nodes.Count == 1) {
				result.DistanceToGoal = 0f;
				return result;
			}
			var seg = new LineSegment2D();
			for (int i = 0; i < Nodes.Count - 1; ++i) {
				seg.Start = Nodes[i];
				seg.End = Nodes[i+1];
				var snapAttempt = seg.Snapped(pos);
				var snapAttemptDist = snapAttempt.Distance(pos);
				if (snapAttemptDist < result.DistanceToPath) {
					result.Position = snapAttempt;
					result.DistanceToPath = snapAttemptDist;
					result.NodeIndex = i;
				}
			}
			result.DistanceToGoal = result.Position.Distance(Nodes[result.NodeIndex + 1]);
			for (int i = result.NodeIndex + 1; i < Nodes.Count - 1; ++i) {
				result.DistanceToGoal += Vector2D.Distance(Nodes[i], Nodes[i + 1]);
			}
			return result;
		}

		/// <summary>
		/// Also walks aheadDistance along the path from the snap point, advancing NodeIndex past
		/// each whole segment consumed. Continuing the example, ahead 8 passes (10,0) with 2 left,
		/// then lerps to (10,2) with NodeIndex 1.
		/// </summary>
		public SnapResult SnapToPath(Vector2D pos, float aheadDistance)
		{
			var res = this.SnapToPath(pos);
			// When less path remains than the ahead distance, the last node is used.
			if (res.DistanceToGoal < aheadDistance) {
				res.AheadPosition = Nodes.Count > 0 ? Nodes.Last() : res.Position;
				return res;
			}
			var guard = 0;
			res.AheadPosition = res.Position;
			while (aheadDistance > 0f && res.NodeIndex < Nodes.Count - 1 && guard++ < 1000000)
			{
				var next = Nodes[res.NodeIndex + 1];
				var leftToGoNode = res.AheadPosition.Distance(next);
				if (leftToGoNode < aheadDistance) {
					aheadDistance -= leftToGoNode;
					res.AheadPosition = next;
					res.NodeIndex = res.NodeIndex + 1;
				} else {
					// Next node is out of reach, lerp forward the remainder
					res.AheadPosition = res.AheadPosition + (next - res.AheadPosition) * (aheadDistance / leftToGoNode);
					return res;
				}
			}
			return res;
		}
	}
}
