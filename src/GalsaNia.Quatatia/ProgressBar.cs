using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia
{
    /// <summary>
    /// A bar filled by the share of <see cref="CurrentAmount"/> between <see cref="MinAmount"/> and
    /// <see cref="MaxAmount"/>, with a text "current/max" (or <see cref="CustomText"/>). An animated bar moves
    /// towards a new amount over <see cref="AnimationParams"/>' duration.
    /// </summary>
    public class ProgressBar : MonoBehaviour
    {
        [Serializable]
        public class ProgressAnimationParams
        {
            public float Duration = 0.5f;
        }

        public Image Fill;

        public Text FillText;

        public ParticleSystem StaticRefillEffect;

        public bool Animate;

        public ProgressAnimationParams AnimationParams = new ProgressAnimationParams();

        private float _minAmount;
        private float _maxAmount;
        private float _currentAmount;
        private bool _showCustomText;
        private string _customText;
        private float _shownProgress;

        public float MinAmount
        {
            get { return _minAmount; }
            set { _minAmount = value; Refresh(); }
        }

        public float MaxAmount
        {
            get { return _maxAmount; }
            set { _maxAmount = value; Refresh(); }
        }

        public float CurrentAmount
        {
            get { return _currentAmount; }
            set { _currentAmount = value; Refresh(); }
        }

        public bool ShowCustomText
        {
            get { return _showCustomText; }
            set { _showCustomText = value; Refresh(); }
        }

        public string CustomText
        {
            get { return _customText; }
            set { _customText = value; Refresh(); }
        }

        /// <summary>
        /// The filled share, 0 to 1.
        /// </summary>
        public float Progress
        {
            get
            {
                if (_maxAmount <= _minAmount)
                {
                    return 0f;
                }
                return Mathf.Clamp01((_currentAmount - _minAmount) / (_maxAmount - _minAmount));
            }
        }

        /// <summary>
        /// The share the bar shows now (behind <see cref="Progress"/> while it animates).
        /// </summary>
        public float ShownProgress
        {
            get { return _shownProgress; }
        }

        public string Text
        {
            get { return _showCustomText ? _customText : string.Format("{0}/{1}", _currentAmount, _maxAmount); }
        }

        public void UpdateCurrentAndMaxAmount(float current, float max)
        {
            _currentAmount = current;
            _maxAmount = max;
            Refresh();
        }

        /// <summary>
        /// Shows the amounts as they are now.
        /// </summary>
        public void UpdateBar()
        {
            Refresh();
        }

        /// <summary>
        /// Lets the refill effect emit (rate above zero) or stops it.
        /// </summary>
        public void UpdateStaticEffectEmission(float rate)
        {
            if (StaticRefillEffect != null)
            {
                ParticleSystem.EmissionModule emission = StaticRefillEffect.emission;
                emission.enabled = rate > 0f;
            }
        }

        private void Update()
        {
            float target = Progress;
            if (_shownProgress != target)
            {
                float step = AnimationParams.Duration > 0f ? Time.deltaTime / AnimationParams.Duration : 1f;
                _shownProgress = Mathf.Abs(target - _shownProgress) <= step ? target : _shownProgress + Mathf.Sign(target - _shownProgress) * step;
                ShowFill();
            }
        }

        private void Refresh()
        {
            if (!Animate || !isActiveAndEnabled)
            {
                _shownProgress = Progress;
            }
            ShowFill();
            if (FillText != null)
            {
                FillText.text = Text;
            }
        }

        private void ShowFill()
        {
            if (Fill != null)
            {
                Fill.fillAmount = _shownProgress;
            }
        }
    }
}
