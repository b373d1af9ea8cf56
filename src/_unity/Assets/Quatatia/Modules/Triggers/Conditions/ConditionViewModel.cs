/*
 * Unity view for one ICondition in a task list. SetData swaps the watched condition and the
 * display flags and then redraws. Refresh sets text, colour, check mark, clock, glow and wiggle
 * from the condition's state, and UpdateProgress pushes icons and progress into the optional
 * ProgressButton. A progress change from the condition redraws only the progress part, and Dipose
 * detaches that listener.
 */
using UnityEngine;
using System;

using UnityEngine.UI;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.ToolTips;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    public class ConditionViewModel : ViewModelBehavior, ITextToolTipProvider
    {
        public Text ConditionText;
        public GameObject ButtonBackground;
        public GameObject ButtonBackgroundTimeChallenge;
        public Image CheckMark;
        public ProgressButton ProgressButton;
        public Image Clock;

        public GameObject Glow;
        public Animation WiggleAnimation;

        /// <summary>
        /// Captured in OnAwake and restored whenever the condition is not fulfilled, so OnAwake
        /// must run before the first Refresh.
        /// </summary>
        private Color _originalTextColor;

        private ICondition _condition;
        private bool _showClock;
        private bool _displayAsFinished;
        private bool _handleClick;
        
        public ICondition Condition
        {
            get { return _condition; }
        }

        public void SetData(ICondition condition, bool showClock = false, bool displayAsFinished = false, bool handleClick = false)
        {
            // The previous condition's listener is removed first, so a reused view never reacts to
            // an old condition.
            if (_condition != null)
            {
                _condition.OnProgressChanged -= _condition_OnProgressChanged;
            }

            _condition = condition;

            if (_condition != null)
            {
                _condition.OnProgressChanged += _condition_OnProgressChanged;
            }

            _showClock = showClock;
            if (ButtonBackground != null)
            {
                // The plain and time-challenge backgrounds are mutually exclusive, chosen by
                // showClock; Refresh repeats this choice.
                ButtonBackground.SetActiveWithCheck(!showClock);
            }
            if (ButtonBackgroundTimeChallenge != null)
            {
                ButtonBackgroundTimeChallenge.SetActiveWithCheck(showClock);
            }

            _displayAsFinished = displayAsFinished;
            _handleClick = handleClick;

            Refresh();
        }

        private void Refresh()
        {
            // A null condition hides the GameObject and skips every other update, including
            // progress.
            if (Condition == null)
            {
                gameObject.SetActiveWithCheck(false);
            }
            else
            {
                gameObject.SetActiveWithCheck(true);


                if (ConditionText != null)
                {
                    ConditionText.text = Condition.GetTaskText();

                    if (Condition.Fulfilled)
                    {
                        // Fulfilled text turns dark green, RGB 6, 86, 0 out of 255.
                        ConditionText.color = new Color(6.0f / 255.0f, 86.0f / 255.0f, 0f);
                    }
                    else
                    {
                        ConditionText.color = _originalTextColor;
                    }
                }

                if (CheckMark != null)
                {
                    // The background choice is applied again here and in the clock branch, so it
                    // holds whichever of the two optional widgets is assigned.
                    CheckMark.gameObject.SetActiveWithCheck(Condition.Fulfilled);
                    if (ButtonBackground != null)
                    {
                        ButtonBackground.SetActiveWithCheck(!_showClock);
                    }
                    if (ButtonBackgroundTimeChallenge != null)
                    {
                        ButtonBackgroundTimeChallenge.SetActiveWithCheck(_showClock);
                    }
                }

                if (Clock != null)
                {
                    Clock.gameObject.SetActive(_showClock);
                    if (ButtonBackground != null)
                    {
                        ButtonBackground.SetActiveWithCheck(!_showClock);
                    }
                    if (ButtonBackgroundTimeChallenge != null)
                    {
                        ButtonBackgroundTimeChallenge.SetActiveWithCheck(_showClock);
                    }
                }

                // AlmostFulfilled drives the attention effects: the glow turns on and the wiggle
                // plays; otherwise the glow turns off and the wiggle is reset.
                if (Condition.AlmostFulfilled)
                {
                    if (Glow != null)
                    {
                        Glow.SetActive(true);
                    }

                    if (WiggleAnimation != null)
                    {
                        WiggleAnimation.Play();
                    }
                }
                else
                {
                    if (Glow != null)
                    {
                        Glow.SetActive(false);
                    }

                    if (WiggleAnimation != null)
                    {
                        // Sampling the clip at time 0 on the ProgressButton object puts it back in
                        // its start pose before Stop, because stopping alone leaves it wherever
                        // the animation was; so ProgressButton must be assigned whenever
                        // WiggleAnimation is.
                        WiggleAnimation.clip.SampleAnimation(ProgressButton.gameObject, 0f);
                        WiggleAnimation.Stop();
                    }
                }

                UpdateProgress();
            }
        }

        /// <summary>
        /// Only progress is redrawn on a change; text colour, check mark and glow update only
        /// through SetData.
        /// </summary>
        void _condition_OnProgressChanged(ICondition condition)
        {
            UpdateProgress();
        }

        private void UpdateProgress()
        {
            if (ProgressButton == null)
            {
                //many quests do not have a button
                return;
            }
            // Non-task conditions clear all three icon slots with null, so a reused button shows
            // no leftover icons.
            if (Condition is ITaskCondition)
            {
                ProgressButton.SetIcon((Condition as ITaskCondition).GetIcon());
                ProgressButton.SetAdditionalIcon((Condition as ITaskCondition).GetAdditionalIcon());
                ProgressButton.SetAdditionalIconText((Condition as ITaskCondition).GetAdditionalIconText());
            }
            else
            {
                ProgressButton.SetIcon(null);
                ProgressButton.SetAdditionalIcon(null);
                ProgressButton.SetAdditionalIconText(null);
            }
            // With displayAsFinished the bar shows Target of Target; for example, Progress 2 with
            // Target 5 is drawn as 5 of 5.
            ProgressButton.UpdateProgress(_displayAsFinished ? Condition.Target : Condition.Progress, Condition.Target);
        }

        public void OnClick()
        {
            // Clicks reach the condition only when SetData enabled handleClick and the condition
            // is an ITaskCondition.
            if (_handleClick && Condition is ITaskCondition)
            {
                (Condition as ITaskCondition).OnClick();
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();

            if (ConditionText != null)
            {
                _originalTextColor = ConditionText.color;
            }
        }

        protected override void Dipose()
        {
            base.Dipose();
            // Detaching here stops the condition from calling into a disposed view.
            if (_condition != null)
            {
                _condition.OnProgressChanged -= _condition_OnProgressChanged;
            }
        }

        public string ToolTipTitle
        {
            get { return string.Empty; }
        }

        public string ToolTipText
        {
            get {
                // The tooltip text is the condition's progress text, or empty when no condition is
                // set; the title is always empty.
                if(Condition == null)
                {
                    return string.Empty;
                }
                return Condition.GetProgressText(); 
            }
        }
    }
}
