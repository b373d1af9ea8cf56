using Assets.Quatatia.Modules.Credits;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Credits.Scripts
{
    public class CreditsViewModel : ViewModelBehavior
    {
        public Image CreditsImage;
        public Text CreditsTitle;
        public Text CreditsText;
        private CreditsPage _page;

        public CreditsPage Page
        {
            get
            {
                return _page;
            }
            set
            {
                _page = value;

                Refresh();
            }
        }

        protected override void Init()
        {
            base.Init();
        }

        protected virtual void Refresh()
        {
            if (Page != null)
            {
                if (CreditsImage != null)
                {
                    CreditsImage.sprite = Page.Sprite;
                }

                if (CreditsTitle != null)
                {
                    CreditsTitle.text = Page.Title;
                }

                if (CreditsText != null)
                {
                    CreditsText.text = Page.Text;
                }

                if (CreditsImage.sprite != null)
                {
                    CreditsImage.enabled = true;
                }
                else
                {
                    CreditsImage.enabled = false;
                }

                if (CreditsTitle.text != null)
                {
                    CreditsTitle.enabled = true;
                }
                else
                {
                    CreditsTitle.enabled = false;
                }

                if (CreditsText.text != null)
                {
                    CreditsText.enabled = true;
                }
                else
                {
                    CreditsText.enabled = false;
                }
            }
        }
    }
}
