/*
 * Binds one CreditsPage to optional image, title and text widgets. Assigning Page stores it and
 * calls Refresh at once. Refresh copies the sprite, title and text into whichever widgets are
 * wired, then enables each widget only when the value it holds reads back non-null. A null page
 * leaves the widgets as they were.
 */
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

        /// <summary>
        /// Every assignment calls Refresh, even when the same instance is set again, because there
        /// is no equality check.
        /// </summary>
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

        /// <summary>
        /// Virtual so subclasses can extend the binding. Each widget reference is null-checked, so
        /// any of the three may be left unassigned in the inspector.
        /// </summary>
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

                // Visibility is decided after assignment, so a sprite-only page hides the image
                // only if its sprite is null.
                if (CreditsImage != null && CreditsImage.sprite != null)
                {
                    CreditsImage.enabled = true;
                }
                else if (CreditsImage != null)
                {
                    CreditsImage.enabled = false;
                }

                if (CreditsTitle != null && CreditsTitle.text != null)
                {
                    CreditsTitle.enabled = true;
                }
                else if (CreditsTitle != null)
                {
                    CreditsTitle.enabled = false;
                }

                if (CreditsText != null && CreditsText.text != null)
                {
                    CreditsText.enabled = true;
                }
                else if (CreditsText != null)
                {
                    CreditsText.enabled = false;
                }
            }
        }
    }
}
