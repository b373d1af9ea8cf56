/*
 * Displays one loading tip's title and text; assigning Data refreshes the view, and a null Data
 * hides the game object, which is how LoadingScreenTips clears list items it reuses.
 */
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class LoadingTipViewModel : ViewModelBehavior
    {
        public Text LoadingTipTitle;
        public Text LoadingTip;

        private ILoadingTip _data;

        public ILoadingTip Data
        {
            get { return _data; }
            set
            {
                _data = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            if (Data == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                LoadingTipTitle.text = Data.TipTitle;
                LoadingTip.text = Data.Tip;
            }
        }
    }
}
