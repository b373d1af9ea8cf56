/*
 * Fills the parts of a progress button. Each setter writes to its UI element only when that
 * element is assigned, and hides the element when it is given nothing to show. The progress goes
 * to the bar's UpdateCurrentAndMaxAmount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia
{
    /// <summary>
    /// A button showing an icon over a progress bar, with a small additional icon and text (a condition of a task).
    /// </summary>
    public class ProgressButton : MonoBehaviour
    {
        public ProgressBar ProgressBar;

        public Image Icon;

        public Image AdditionalIcon;

        public Text AdditionalIconText;

        public void SetIcon(Sprite icon)
        {
            ShowImage(Icon, icon);
        }

        public void SetAdditionalIcon(Sprite icon)
        {
            ShowImage(AdditionalIcon, icon);
        }

        public void SetAdditionalIconText(string text)
        {
            if (AdditionalIconText != null)
            {
                // A null text is stored as empty, and the text object is shown only for non-empty
                // text.
                AdditionalIconText.text = text ?? string.Empty;
                AdditionalIconText.gameObject.SetActive(!string.IsNullOrEmpty(text));
            }
        }

        public void UpdateProgress(float current, float max)
        {
            if (ProgressBar != null)
            {
                ProgressBar.UpdateCurrentAndMaxAmount(current, max);
            }
        }

        private static void ShowImage(Image image, Sprite sprite)
        {
            if (image != null)
            {
                image.sprite = sprite;
                // A null sprite hides the image instead of showing an empty one.
                image.gameObject.SetActive(sprite != null);
            }
        }
    }
}
