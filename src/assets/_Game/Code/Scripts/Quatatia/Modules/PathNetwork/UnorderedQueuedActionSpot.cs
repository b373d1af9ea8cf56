/*
 * A queued spot where waiting visitors stand in concentric arcs around the spot instead of in a
 * line. A visitor's queue index is mapped to a ring and a slot in that ring, which gives a radius
 * and an angle relative to the spot's rotation. Enqueue refuses visitors once MaxVisitors are
 * waiting, and only the head of the queue may act.
 */
namespace GalsaNia.Quatatia.Modules.PathNetwork
{
	using System;
	using UnityEngine;

    public class UnorderedQueuedActionSpot : QueuedActionSpot
	{
		public int MaxVisitors = 30;
		public float MaxSpreadAngle = 160f;

		public override UnityEngine.Vector3 PosInQueue
		{
			get
			{
				// Uses Count, which is the slot the next arriving visitor would take.
				return CalcUnorderedPosition(_visitorQueue.Count);
			}
		}

		/// <summary>
		/// Slot capacity of each ring, from the inside out, 99 in total. With MaxVisitors 30, the
		/// indices 0 to 29 fall in rings 0 to 2.
		/// </summary>
		private static int[] _visitorsPerRing = {4, 11, 15, 19, 23, 27};

		public override bool CanExecuteAction(GalsaNia.Core.Game.Entities.GameEntity visitor)
		{
			// If the visitor at the head of the queue has been disposed, it is removed here,
			// so the queue does not keep gathering dead visitors.
			if(_visitorQueue.Count > 0 && _visitorQueue.Peek().Disposed)
			{
				_visitorQueue.Dequeue();
			}
			// An empty queue returns false.
			return _visitorQueue.Count > 0 && _visitorQueue.Peek().Equals(visitor);
		}

		public override UnityEngine.Vector3 NewPosInQueue(GalsaNia.Core.Game.Entities.GameEntity visitor)
		{
			// IndexOf gives -1 for a visitor not in the queue, and that value is passed on
			// unchanged.
			int index = Array.IndexOf(_visitorQueue.ToArray(), visitor);
			return CalcUnorderedPosition(index);
		}

		public override void Enqueue(GalsaNia.Core.Game.Entities.GameEntity visitor)
		{
			// Visitors over the limit are dropped silently; IsEnqueued shows whether one was
			// accepted.
			if(_visitorQueue.Count >= MaxVisitors)
			{
				return;
			}

			base.Enqueue(visitor);
		}

		private UnityEngine.Vector3 CalcUnorderedPosition(int index)
		{ 
			// With a spread of 160 the arc starts at 190 degrees and covers 190 to 350, added to
			// the spot's Y rotation.
			float startAngle = (180 - MaxSpreadAngle) / 2 + 180;
			int ringNumber = CalcRingNumber(index);

			// Subtracts the capacities of the inner rings to get the slot inside the ring. For
			// index 6: ring 1, then 6 - 4 = 2 and 2 < 11, so the slot is 2.
			int tempInRing = index;
			for (int i = 0; i <= ringNumber; i++)
			{
				if(tempInRing >= _visitorsPerRing[i])
				{
					tempInRing -= _visitorsPerRing[i];
				}
			}

			// The radius is the ring number plus 0.2 times (slot mod 4), and the angle step is the
			// spread divided by the ring's capacity. For index 6, the radius is 1.4 and the angle
			// is the Y rotation plus 190 plus (160/11)*2, about 219.1 degrees.
			return RandomPosOnCircleSegment(
				transform.position,
				ringNumber + (0.2f * (tempInRing % 4)),
				transform.rotation.eulerAngles.y + startAngle + (MaxSpreadAngle / _visitorsPerRing[ringNumber]) * tempInRing);
		}

		static Vector3 RandomPosOnCircleSegment(Vector3 center, float radius, float angle)
		{
			// Converts the angle in degrees and the radius to a point on the XZ plane, with y at
			// 0.
			return new Vector3(center.x + radius * Mathf.Cos(angle * Mathf.Deg2Rad), 0,
				center.z + radius * Mathf.Sin(angle * Mathf.Deg2Rad));
		}

		/// <summary>
		/// For 15: 15-4 = 11, 11-11 = 0 (not negative), 0-15 &lt; 0, so ring 2. Indices of 99 or
		/// more fall through and return ring 0.
		/// </summary>
		static int CalcRingNumber(int queueCount)
        {
			for (int i = 0; i < _visitorsPerRing.Length; i++)
			{
				queueCount -= _visitorsPerRing[i];
				if (queueCount < 0)
				{
					return i;
				}
			}

			return 0;
		}
	}
}
