/*
 * Plus/minus amount selector for the UI that keeps an integer between a minimum and a maximum.
 * Every write to CurrentAmount goes through Refresh, which mirrors the value into the label and
 * optional input field, sets button interactivity from the limits and fires OnValueChanged. Init
 * sets the limits before the start amount so the first Refresh uses them. Holding a button runs a
 * coroutine that steps the value with shrinking delays until a limit is reached or the button is
 * released.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace GalsaNia.Scripts.Components
{
	public class AmountPager : MonoBehaviour
	{
		[Serializable]
		public class PagerAmountChangedEvent : UnityEvent
		{
		}

		public Button DecreaseButton;

		public Button IncreaseButton;

		public Text AmountLabel;

		public InputField InputField;

		[FormerlySerializedAs("OnValueChanged")] [SerializeField]
		private AmountPager.PagerAmountChangedEvent _onValueChanged = new AmountPager.PagerAmountChangedEvent();

		private int _currentAmount;

		private int _minAmount;

		private int _maxAmount;

		public float IncreaseSpeed = 0.1f;

		public AmountPager.PagerAmountChangedEvent OnValueChanged
		{
			get
			{
				return this._onValueChanged;
			}
			set
			{
				this._onValueChanged = value;
			}
		}

		public int CurrentAmount
		{
			get
			{
				return this._currentAmount;
			}
			set
			{
				this._currentAmount = value;
				this.Refresh(true);
			}
		}

		public int MaxAmount
		{
			get
			{
				return this._maxAmount;
			}
			set
			{
				this._maxAmount = value;
				// Changing the maximum only updates the display and buttons, without firing
				// OnValueChanged.
				this.Refresh(false);
			}
		}

		public void Init(int minAmount, int maxAmount, int startAmount)
		{
			this._minAmount = minAmount;
			this._maxAmount = maxAmount;
			this.CurrentAmount = startAmount;
		}

		private void Refresh(bool invoke = true)
		{
			this.AmountLabel.text = this._currentAmount + string.Empty;
			if (this.InputField != null)
			{
				this.InputField.text = this._currentAmount + string.Empty;
			}
			// Increase and Decrease don't clamp; these interactable flags are what stop the
			// buttons at the limits.
			this.DecreaseButton.interactable = (this.CurrentAmount > this._minAmount);
			this.IncreaseButton.interactable = (this.CurrentAmount < this._maxAmount);
			if (invoke)
			{
				this._onValueChanged.Invoke();
			}
		}

		public void Increase()
		{
			this.CurrentAmount++;
		}

		public void Decrease()
		{
			this.CurrentAmount--;
		}

		public void ContinousIncrease(bool start)
		{
			if (start)
			{
				base.StartCoroutine(this.IncreasePerTime());
			}
			else
			{
				// StopAllCoroutines ends whichever direction is running.
				base.StopAllCoroutines();
			}
		}

		private IEnumerator IncreasePerTime()
		{
			float speed = 1f;
			while (this.CurrentAmount < this._maxAmount)
			{
				this.CurrentAmount++;
				// The delay factor falls by 10% per step and stays at 0.15 at least: with
				// IncreaseSpeed 0.1 the waits are 0.09, 0.081 s and so on, reaching the 0.015 s
				// floor from the 19th step, since 0.9^19 ≈ 0.135.
				speed *= 0.9f;
				speed = Mathf.Clamp(speed, 0.15f, 1f);
				yield return new WaitForSeconds(this.IncreaseSpeed * speed);
			}
		}

		public void ContinousDecrease(bool start)
		{
			if (start)
			{
				base.StartCoroutine(this.DecreasePerTime());
			}
			else
			{
				base.StopAllCoroutines();
			}
		}

		private IEnumerator DecreasePerTime()
		{
			float speed = 1f;
			while (this.CurrentAmount > this._minAmount)
			{
				this.CurrentAmount--;
				speed *= 0.9f;
				speed = Mathf.Clamp(speed, 0.15f, 1f);
				yield return new WaitForSeconds(this.IncreaseSpeed * speed);
			}
		}

		public void SetToMax()
		{
			this.CurrentAmount = this._maxAmount;
		}

		public void SetByInput(string input)
		{
			int num = 0;
			// Text that won't parse leaves num at 0, which is then clamped: "abc" with a minimum
			// of 1 gives 1.
			int.TryParse(input, out num);
			this.CurrentAmount = Mathf.Clamp(num, this._minAmount, this._maxAmount);
		}
	}
}
