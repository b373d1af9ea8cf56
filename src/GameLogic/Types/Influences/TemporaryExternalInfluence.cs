/*
 * Gives an external influence a clock. Update advances Time and fires Completed on the update
 * where Time first passes Duration. Progress is Time over Duration, with negative time counted as
 * 0.
 */
using System;
using Horde.Game;
using Horde.Game.Influence.External;

namespace Horde.Game.Influence.External
{
	public abstract class TemporaryExternalInfluence : ExternalInfluence
	{
		float _time;
		float _duration;

		public delegate void TemporaryInfluenceCompleteHandler(ExternalInfluence influence);

		public event TemporaryInfluenceCompleteHandler Completed;

		public TemporaryExternalInfluence(float duration)
		{
			this._duration = duration;
		}

		/// <summary>
		/// Setting Time back below Duration lets Completed fire again later.
		/// </summary>
		public float Time
		{
			get { return this._time; }
			set { this._time = value; }
		}

		public float Duration
		{
			get { return this._duration; }
			set { this._duration = value; }
		}

		public override void Update(float dt)
		{
			bool wasDone = this.IsDone;
			this._time += dt;

			if (!wasDone && this.IsDone && Completed != null)
			{
				Completed(this);
			}
		}

		/// <summary>
		/// Not clamped: past the duration it exceeds 1, for example Time 3 of Duration 2 gives 1.5.
		/// </summary>
		public float Progress { get { return Math.Max(_time, 0f) / _duration; } }

		public override bool IsDone { get { return _time > _duration; } }
	}
}
