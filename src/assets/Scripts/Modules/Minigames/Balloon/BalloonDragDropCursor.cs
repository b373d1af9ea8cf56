/*
 * Fades the balloon cursor's tilt back to rest once dragging pauses. BalloonInputMode sets
 * isDragging on each drag event. Update clears it when the cursor has moved less than 3 units
 * since the previous frame. It then captures the current weights of animator layers 1 and 2 and
 * eases both toward zero over 0.75 seconds of unscaled time.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Minigames.Balloon
{
	public class BalloonDragDropCursor : DragDropCursor
	{
		public Animator Animator;

		private float _startTweenValueLayer1;
		private float _startTweenValueLayer2;

		private float _currentValueLayer1;
		private float _currentValueLayer2;

		private float _timer;
		private float _delay = 0.75f;

		private Vector3 _lastPosition;
		[HideInInspector]
		public bool isDragging;
		private bool _playTween;

		void Update()
		{
			if (!isDragging)
			{
				_timer += Time.unscaledDeltaTime;
				if (_playTween && _timer < _delay)
				{
					// The change argument is the negated start weight, so the ease runs from the
					// captured weight toward zero. For example, a weight of 0.6 at t = 0 is close
					// to 0 as t nears 0.75 s.
					_currentValueLayer1 = (float)Tweener.CubicEaseOut(_timer, _startTweenValueLayer1, -_startTweenValueLayer1, _delay);
					_currentValueLayer2 = (float)Tweener.CubicEaseOut(_timer, _startTweenValueLayer2, -_startTweenValueLayer2, _delay);

					Animator.SetLayerWeight(1, _currentValueLayer1);
					Animator.SetLayerWeight(2, _currentValueLayer2);
				}
				else
				{
					_playTween = false;
				}
			}
			else
			{
				// Fewer than 3 units of movement since last frame counts as the drag pausing and
				// starts the ease back.
				if (Vector3.Distance(_lastPosition, transform.position) < 3)
				{
					isDragging = false;
					_playTween = true;

					_startTweenValueLayer1 = Animator.GetLayerWeight(1);
					_startTweenValueLayer2 = Animator.GetLayerWeight(2);

					_timer = 0;
				}
				_lastPosition = transform.position;
			}
		}


	}
}
