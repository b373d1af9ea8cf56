/*
 * Holds a float that moves toward a requested target at a bounded rate, for values that should
 * change smoothly over frames. Change steps by at most deltaTime times the rate and then clamps to
 * MinValue..MaxValue. Set jumps directly, without clamping.
 */
using System;
using UnityEngine;

namespace GalsaNia.Assets.Scripts.Actors
{
	public class ContinuousFloat
	{
		public float _value = 0;
		private float _changePerSecond = 5.0f;
		private float _minValue = float.MinValue;
		private float _maxValue = float.MaxValue;

		public ContinuousFloat(float value, float cps = 1)
		{
			_changePerSecond = cps;
			_value = value;
		}

		public ContinuousFloat(float value, float cps, float min, float max)
		{
			_changePerSecond = cps;
			_value = value;
			_minValue = min;
			_maxValue = max;
		}

		public float MinValue
		{
			get { return _minValue; }
			set { _minValue = value; }
		}

		public float MaxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; }
		}

		public float ChangePerSecond
		{
			get { return _changePerSecond; }
			set { _changePerSecond = value; }
		}

		public void Set(float value)
		{
			_value = value;
		}

		public void Change(float value, float deltaTime)
		{
			Change(value, deltaTime, _changePerSecond);
		}

		public void Change(float value, float deltaTime, float changePerSecond)
		{
			var delta = value - _value;
			// The step is capped at the remaining distance, so the value never overshoots.
			// Example: value 0, target 10, rate 5, deltaTime 0.5 gives a step of 2.5.
			_value += Math.Min(deltaTime * changePerSecond, Math.Abs(delta)) * Mathf.Sign(delta);
			_value = Mathf.Clamp(_value, _minValue, _maxValue);
		}

		public float Value { get { return _value; } }

	}
}
