/*
 * Button that adds an extra graphic, which is swapped or tinted while disabled, and plays a sound
 * on each click, with a different sound and the OnInactiveClick event when the button is not
 * interactable. Clicks can also play attached animations. A left pointer-down fires onPress before
 * the click and records the tooltip trigger count. If a tooltip appeared while the pointer was
 * held, the click only hides the tooltip. Keyboard and gamepad navigation is turned off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace GalsaNia.Scripts.UI {
    public class ButtonWithGraphic : Button
    {
        public Image ButtonGraphic;
        public Color DisabledColor = new Color(0.5f,0.5f,0.5f,0.5f);
        public Sprite DisabledSprite;
        public string Sound = "button";
        public string DisabledSound = "evil_laugh";
        public List<Animation> Animations;

        private Sprite _activeSprite;
        private Color _graphicColor;
        private PointerEventData _eventData;
        
        private BaseToolTipTrigger _toolTipTrigger;
        private int _lastToolTipTriggerCount;

        
        protected override void Awake()
        {
            base.Awake();
            // Navigation is a struct, so it is copied, changed and assigned back for the change to
            // take effect.
            Navigation nav = this.navigation;
            nav.mode = Navigation.Mode.None;
            navigation = nav;
            if (Application.isPlaying && image != null)
            {
                // Only in play mode, the highlighted sprite is set to the image's current sprite
                // so hovering shows no change; the disabled and pressed sprites are kept.
                spriteState = new SpriteState()
                {
                    disabledSprite = spriteState.disabledSprite,
                    highlightedSprite = image.sprite,
                    pressedSprite = spriteState.pressedSprite
                };
            }

            _toolTipTrigger = GetComponent<BaseToolTipTrigger>();
        }


        /// <summary>
        /// The first transition caches the graphic's original sprite and colour. The colour cache
        /// treats default(Color) as unset, so a graphic whose colour is transparent black is read
        /// again on each transition. The Disabled state swaps in DisabledSprite when one is set and
        /// otherwise tints with DisabledColor. Every other state restores the matching original,
        /// choosing by the same DisabledSprite test.
        /// </summary>
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            base.DoStateTransition(state, instant);

            if (ButtonGraphic != null)
            {
                if (_activeSprite == null)
                {
                    _activeSprite = ButtonGraphic.sprite;
                }
                if (_graphicColor == default(Color))
                {
                    _graphicColor = ButtonGraphic.color;
                }
                switch (state)
                {
                    case SelectionState.Disabled:
                        {
                            if (DisabledSprite != null)
                            {
                                ButtonGraphic.sprite = DisabledSprite;
                            }
                            else
                            {
                                ButtonGraphic.color = DisabledColor;
                            }
                        }
                        break;
                    default:
                       {
                            if (DisabledSprite != null)
                            {
                                ButtonGraphic.sprite = _activeSprite;
                            }
                            else
                            {
                                ButtonGraphic.color = _graphicColor;
                            }
                        }
                        break;
                }
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Triggered is compared with the count recorded at pointer-down. If it rose while the
            // pointer was held, the press opened a tooltip, so the click plays no sound, fires no
            // events and only hides the tooltip.
            if (_toolTipTrigger != null && _toolTipTrigger.Triggered > _lastToolTipTriggerCount)
            {
                ToolTipManager.Instance.HideToolTip();
                return;
            }
            
            if (IsInteractable())
            {
                ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(Sound);
            }
            else
            {
                ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(DisabledSound);
                // OnInactiveClick is raised here because base.OnPointerClick does not invoke
                // onClick when the button is not interactable.
                if (OnInactiveClick != null)
                {
                    OnInactiveClick.Invoke();
                }
            }

            // Nothing plays when the list is empty or its first entry is null; null entries later
            // in the list are skipped one by one.
            if (Animations != null && Animations.FirstOrDefault() != null)
            {
                Animations.ForEach(a =>
                {
                    if (a != null)
                    {
                        a.Play();
                    }
                });
            }
            base.OnPointerClick(eventData);
            ToolTipManager.Instance.HideToolTip();
        }

        /// <summary>
        /// Waits frame by frame while the first animation plays; a looping clip would never finish,
        /// so for loops it continues at once. It then calls OnButtonAnimFinished.
        /// </summary>
        private IEnumerator WaitForAnim()
        {
            Animation anim = Animations.First();
            if (anim.clip.wrapMode != WrapMode.Loop)
            {
                while (anim.isPlaying)
                {
                    yield return null;
                }
            }
            OnButtonAnimFinished();
        }

        /// <summary>
        /// Replays the click from the stored event data, if any, clears it, and raises
        /// OnInactiveClick when the button is not interactable.
        /// </summary>
        public void OnButtonAnimFinished()
        {
            if (_eventData != null)
            {
                base.OnPointerClick(eventData: _eventData);
                ToolTipManager.Instance.HideToolTip();
            }
            _eventData = null;
            
            if (!IsInteractable() && OnInactiveClick != null)
            {
                OnInactiveClick.Invoke();
            }
        }
        /// <summary>
        /// Only the left button fires onPress and records the tooltip count that OnPointerClick
        /// compares against.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData: eventData);

            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            Press();

            if (_toolTipTrigger != null)
            {
                _lastToolTipTriggerCount = _toolTipTrigger.Triggered;
            }
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;

            onPress.Invoke();
        }

        #region ButtonPressEvent

        [Serializable]
        public class ButtonPressEvent : UnityEvent
        {
        }
        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the old field names when scenes
        /// and prefabs load.
        /// </summary>
        [FormerlySerializedAs("onPress")]
        [SerializeField]
        private ButtonPressEvent _onPress = new ButtonPressEvent();

        public ButtonPressEvent onPress
        {
            get { return _onPress; }
            set { _onPress = value; }
        }

        [FormerlySerializedAs("OnInactiveClicked")]
        [SerializeField]
        private InactiveButtonClickedEvent _onInactiveClick = new InactiveButtonClickedEvent();

        public InactiveButtonClickedEvent OnInactiveClick
        {
            get { return _onInactiveClick; }
            set { _onInactiveClick = value; }
        }

        [Serializable]
        public class InactiveButtonClickedEvent : UnityEvent
        {
        }
        #endregion
    }
}
