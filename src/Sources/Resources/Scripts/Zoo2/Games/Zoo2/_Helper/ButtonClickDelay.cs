/*
 * Repeats a button's submit while it is held: pressing starts a coroutine that fires a submit
 * event after StartDelay and keeps firing, shortening the wait by DelayDecrease on every fourth
 * firing; releasing stops it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

namespace GalsaNia.Quatatia.Helper {
    [RequireComponent(typeof(Button))]

    public class ButtonClickDelay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

        public float StartDelay = .25f;
        public float DelayDecrease = .1f;
        private float _currentDelay;

        // Should the delay be incread every n ticks
        private int _ticksToWait = 3;
        private int _currentTick = 0;

        private Button _button;

        public void Awake() {
            _button = GetComponent<Button>();
        }

        public void OnPointerDown(PointerEventData data) {
            _currentDelay = StartDelay;
            _currentTick = _ticksToWait;
            // Started by name so that StopCoroutine with the same string can end it on release.
            StartCoroutine("DelayEnable");
        }

        public void OnPointerUp(PointerEventData data) {
            StopCoroutine("DelayEnable");
        }

        private IEnumerator DelayEnable() {
            while(true) {
                yield return new WaitForSeconds(_currentDelay);

                // Hack to get a submit event
                PointerEventData pointer = new PointerEventData(EventSystem.current) { };
                ExecuteEvents.Execute(_button.gameObject, pointer, ExecuteEvents.submitHandler);

                // With the defaults, the waits are .25 s for four firings and .15 s for the next
                // four, then about .05 s from then on, since the delay stops shrinking once it is
                // no longer above DelayDecrease.
                if (_currentDelay > DelayDecrease) {
                    if(_currentTick == 0) {
                        _currentDelay -= DelayDecrease;
                        _currentTick = _ticksToWait;
                    } else {
                        _currentTick -= 1;
                    }
                }
            }
        }

    }
}
