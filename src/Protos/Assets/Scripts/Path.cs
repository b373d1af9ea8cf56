/*
 * Describes a route as an ordered list of IPathNode steps: walk points, teleports between two
 * points, and animation steps. Path adds walk points at either end and skips any point within 0.05
 * of the current end node. It can also report the route's horizontal length and find the step
 * after a given teleport.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Assets.Scripts.Actors
{
	public class WalkNode : IPathNode
	{
		public Vector3 Position;

		public WalkNode(Vector3 pos)
		{
			Position = pos;
		}

		public float Distance(Vector3 pos)
		{
			return Vector3.Distance(pos, Position);
		}

		public Vector3 TargetPosition
		{
			get { return Position; }
			set { Position = value; }
		}
	}

	public class TeleportNode : IPathNode
	{
		public Vector3 FromPosition;
		public Vector3 ToPosition;

		public TeleportNode(Vector3 from, Vector3 to)
		{
			FromPosition = from;
			ToPosition = to;
		}

		public float Distance(Vector3 pos)
		{
			var d1 = Vector3.Distance(pos, FromPosition);
			var d2 = Vector3.Distance(pos, ToPosition);
			// A position counts as near a teleport when it is near either end.
			return Mathf.Min(d1, d2);
		}

		public Vector3 TargetPosition
		{
			get { return ToPosition; }
			set { ToPosition = value; }
		}
	}

	public class AnimationNode : IPathNode
	{
		public AnimationClip Clip;

		public AnimationNode()
		{
		}

		public Vector3 AnimoPosition { get { return Vector3.zero; } }
		public Quaternion AnimoRotation { get { return Quaternion.identity; } }
		/// <summary>
		/// All positions are the origin and the setter discards its value, so Distance measures
		/// from the origin.
		/// </summary>
		public Vector3 TargetPosition { get { return Vector3.zero; } set { } }

		public float Distance(Vector3 pos)
		{
			var d1 = Vector3.Distance(pos, AnimoPosition);
			var d2 = Vector3.Distance(pos, TargetPosition);
			return Mathf.Min(d1, d2);
		}
	}

	public class Path
	{
		public List<IPathNode> Nodes = new List<IPathNode>();

		public Path()
		{
		}

		public void JoinFront(Vector3 start)
		{
			// A start within 0.05 of the first node counts as already on the path.
			if (Nodes.Count == 0 || Nodes.First().Distance(start) > 0.05f)
				Nodes.Insert(0, new WalkNode(start));
		}

		public void JoinBack(Vector3 target)
		{
			if (Nodes.Count == 0 || Nodes.Last().Distance(target) > 0.05f)
				Nodes.Add(new WalkNode(target));
		}

		public static Path Create(Vector3[] nodes)
		{
			var result = new Path();
			foreach (var n in nodes) result.JoinBack(n);
			return result;
		}

		public float Length
		{
			get
			{
				float acc = 0;
				for (int i = 1; i < Nodes.Count; i++)
				{
					var d = Nodes[i].TargetPosition - Nodes[i - 1].TargetPosition;
					// Height is dropped. Example: nodes at (0,0,0) and (3,5,4) add 5.
					d.y = 0;
					acc += d.magnitude;
				}
				return acc;
			}
		}

		public IPathNode GetNext(TeleportNode tpNode)
		{
			// Returns null when the node is absent or is the last one.
			var index = Nodes.IndexOf(tpNode);
			if(index >= 0 && index + 1 < Nodes.Count)
			{
				return Nodes[index + 1];
			}
			return null;
		}
	}
}
