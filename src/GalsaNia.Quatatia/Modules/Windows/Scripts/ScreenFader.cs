/*
 * Fades a full-screen image between a colour and transparent with per-frame coroutines, and
 * exposes the most recently awakened fader through the static Instance. It fades to clear on
 * Awake, revealing the scene from whatever colour FadeImg holds. LoadingScreen calls FadeToClear
 * while hiding.
 */
using System.Collections;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
    public class ScreenFader : MonoBehaviour
    {
        public float fadeSpeed = 1.5f;
        public Image FadeImg;
        public static ScreenFader Instance;

        void Awake()
        {
            Instance = this;
            FadeToClear();
        }

        public void FadeToClear()
        {
            StartCoroutine(FadeToClearRoutine());
        }

        public IEnumerator FadeToClearRoutine()
        {
            FadeImg.enabled = true;
            while (true)
            {
                // Each frame Lerp closes a fixed fraction of the remaining gap, so the fade slows
                // near the end. At fadeSpeed 1.5 and 0.02 s per frame, alpha goes 1 → 0.97 → about
                // 0.941. The image is disabled once alpha is 0.05 or less.
                FadeImg.color = Color.Lerp(FadeImg.color, Color.clear, fadeSpeed * Time.deltaTime);
                if (FadeImg.color.a <= 0.05f)
                {
                    FadeImg.enabled = false;
                    yield break;
                }

                yield return null; 
            }
        }

        public void FadeToColor(Color color)
        {
            gameObject.SetActiveWithCheck(true);
            StartCoroutine(FadeToColorRoutine(color));
        }

        public IEnumerator FadeToColorRoutine(Color color)
        {
            FadeImg.enabled = true;
            FadeImg.color = Color.clear;
            while (true)
            {
                FadeImg.color = Color.Lerp(FadeImg.color, color, fadeSpeed * Time.deltaTime);
                if (FadeImg.color.a >= 0.95f)
                {
                    // Snaps to the exact target at alpha 0.95, because the lerp only approaches
                    // it.
                    FadeImg.color = color;
                    yield break;
                }

                yield return null;
            }
        }
    }
}
