/*
 * Tweens a game object's uniform scale from StartScale to TargetScale and calls TweenComplete once
 * when the tween finishes.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    /// <summary>
    /// Effct for scaling and tweening game objects quickly
    /// </summary>
    public class ScaleToEffect : MonoBehaviour
    {
        public delegate void OnTweenCompleteDelegate();

        public OnTweenCompleteDelegate TweenComplete;
        public float TargetScale = 1.0f;
        /// <summary>
        /// Defaults to 0, so Run grows the object from nothing unless a start scale is set.
        /// </summary>
        public float StartScale;

        public void Run(float time, LeanTweenType easeType)
        {
            // Cancels any running tweens on the object, so a repeated Run restarts cleanly from
            // StartScale.
            LeanTween.cancel(gameObject);
            gameObject.transform.localScale = new Vector3(StartScale, StartScale, StartScale);
            LeanTween.scale(gameObject, new Vector3(TargetScale, TargetScale, TargetScale), time).setEase(easeType).onComplete = OnComplete;
        }

        private void OnComplete()
        {
            if (TweenComplete != null)
            {
                TweenComplete.Invoke();
                // Clearing the callback after it runs means each assigned callback fires at most
                // once and must be set again before the next Run.
                TweenComplete = null;
            }
        }
    }
}
