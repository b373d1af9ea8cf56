using System.Collections;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
    /// <summary>
    /// The story shown on the loading screen to a new player: its pages one after another, each for
    /// <see cref="PageDuration"/> seconds; at the end the loading screen it sits in is told (its OnIntroFinished).
    /// Finishing it early (the player skips) hides it without telling.
    /// </summary>
    public class LoadingIntro : MonoBehaviour
    {
        public GameObject[] Pages = new GameObject[0];

        public float PageDuration = 4f;

        private Coroutine _running;

        public bool IsShowing
        {
            get { return _running != null; }
        }

        public void ShowIntro()
        {
            gameObject.SetActive(true);
            StopRunning();
            _running = StartCoroutine(RunIntro());
        }

        public void FinishIntro()
        {
            StopRunning();
            ShowPage(-1);
            gameObject.SetActive(false);
        }

        private IEnumerator RunIntro()
        {
            for (int i = 0; i < Pages.Length; i++)
            {
                ShowPage(i);
                yield return new WaitForSeconds(PageDuration);
            }
            _running = null;
            ShowPage(-1);
            SendMessageUpwards("OnIntroFinished", null, SendMessageOptions.DontRequireReceiver);
            gameObject.SetActive(false);
        }

        private void ShowPage(int index)
        {
            for (int i = 0; i < Pages.Length; i++)
            {
                if (Pages[i] != null)
                {
                    Pages[i].SetActive(i == index);
                }
            }
        }

        private void StopRunning()
        {
            if (_running != null)
            {
                StopCoroutine(_running);
                _running = null;
            }
        }
    }
}
