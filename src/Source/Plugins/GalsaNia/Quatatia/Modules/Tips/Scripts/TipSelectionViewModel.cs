/*
 * One entry in a category's tip list; it shows the tip's name and hides itself while Tip is null.
 * OnClick uses Unity's SendMessageUpwards to call ShowTip on this object and its parents, which is
 * how a click reaches TipWindow.ShowTip.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class TipSelectionViewModel : MonoBehaviour
    {
        public Text TipTitle;

        private ITip _tip;

        public ITip Tip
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
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                TipTitle.text = Tip.Name;
            }
        }

        public void OnClick()
        {
            SendMessageUpwards("ShowTip", Tip);
        }
    }
}
