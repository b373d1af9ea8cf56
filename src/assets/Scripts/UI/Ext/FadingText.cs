/*
 * Fades its CanvasGroup from opaque to transparent with a LeanTween value tween after a delay,
 * then destroys its own GameObject. StartTween works at most once per instance, because the flag
 * is never cleared and the object is gone on completion. FadingTextWidget sets Label before
 * starting the fade.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Scripts.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class FadingText : MonoBehaviour
    {
        public Text Label;

        private bool _tweening = false;
        private CanvasGroup _canvasGroup;

        private void Awake()
        {
			_canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
        }

        public void StartTween(float delay, float duration)
        {
            if (_tweening)
            {
                return;
            }

            _tweening = true;
            LeanTween.value(gameObject, OnUpdate, 1f, 0f, duration)
                         .setDelay(delay)
                        .setOnComplete(OnTweenComplete);
        }

        private void OnUpdate(float value)
        {
          if(_canvasGroup != null)
            {
                _canvasGroup.alpha = value;
            }
        }
        
        private void OnTweenComplete()
        {
            Destroy(this.gameObject);
        }
    }
}
