/*
 * Describes a node of an eight-way navigation grid: a center, one Transition slot per link
 * direction, and fields for a search's open state, predecessor, accumulated cost and seed
 * reachability. The static constructor builds the shared direction table and its reverse-index
 * table before any node sizes its Links array from them.
 */
namespace Horde.Game
{
	using Vectrics;

	public class NavNode
	{
		/// <summary>
		/// Default TotalCost, the largest float, so any real accumulated cost compares lower.
		/// </summary>
		public const float NullCost = float.MaxValue;
		public static Vector2D[] LinkDirections;
		public static int[] ReverseLinkIndices;

		public bool Open = false;
		public NavNode Previous = null;
		public Vector2D Center = Vector2D.Zero;
		public short ReachableSeeds = -1;
		public short ReachedBySeeds = -1;
		public float TotalCost = NullCost;
		/// <summary>
		/// Index i of Links goes in LinkDirections[i]; unfilled slots are default Transitions with
		/// a null Target and zero Cost, which counts as enabled.
		/// </summary>
		public Transition[] Links = new Transition[NavNode.LinkDirections.Length];

		public NavNode(Vector2D center)
		{
			Center = center;
		}

		static NavNode()
		{
			LinkDirections = new[]
			{
				Vector2D.Up,
				Vector2D.Right,
				Vector2D.Down,
				Vector2D.Left,
				(Vector2D.Up + Vector2D.Right).Normalized(),
				(Vector2D.Right + Vector2D.Down).Normalized(),
				(Vector2D.Down + Vector2D.Left).Normalized(),
				(Vector2D.Left + Vector2D.Up).Normalized(),
			};
			// ReverseLinkIndices[i] is the opposite direction of LinkDirections[i]: Up (0)
			// reverses to Down (2), and Up-Right (4) reverses to Down-Left (6).
			ReverseLinkIndices = new[]
			{
				2,
				3,
				0,
				1,
				6,
				7,
				4,
				5
			};
		}

		/// <summary>
		/// Returns the index of the link to the given node only if that link is enabled, else -1;
		/// GetLink ignores the enabled state.
		/// </summary>
		public int GetEnabledLink(NavNode navNode)
		{
			for (int i = 0; i < Links.Length; ++i)
			{
				if (Links[i].Target == navNode && Links[i].Enabled)
				{
					return i;
				}
			}
			return -1;
		}

		public int GetLink(NavNode navNode)
		{
			for (int i = 0; i < Links.Length; ++i)
			{
				if (Links[i].Target == navNode)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
