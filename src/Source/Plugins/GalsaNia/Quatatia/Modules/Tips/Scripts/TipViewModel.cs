/*
 * Renders one tip step as a page, showing the step's icon, its localized description, the parent
 * tip's name and the 1-based step number. Assigning Tip refreshes the view, and null hides it. The
 * shown values depend on Parent and StepIndex, which VOTip.Initialize sets when the tips are
 * loaded.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class TipViewModel : MonoBehaviour
    {
        public Image Image;
        public Text Name;
        public Text Description;
        public Text StepPositionText;
        private int StepPosition;

        private VOTipStep _tip;

        public VOTipStep Tip
        {
            get { return _tip; }
            set
            {
                _tip = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            if (Tip == null)
            {
                gameObject.SetActiveWithCheck(false);
            }
            else
            {
                gameObject.SetActiveWithCheck(true);
                Image.sprite = IconUtils.GetTipIcon(Tip.Image);
                Description.text = Tip.Description;
                Name.text = Tip.Parent.Name;
                StepPositionText.text = Tip.StepIndex.ToString();
                StepPosition = Tip.StepIndex;
            }
        }
    }
}
