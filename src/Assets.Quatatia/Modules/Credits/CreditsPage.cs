/*
 * Holds the sprite, title and text shown on one credits page. The three constructors let a page
 * carry an image, text or both, and leave the other fields null.
 */
using UnityEngine;

namespace Assets.Quatatia.Modules.Credits
{
    public class CreditsPage
    {
        public Sprite Sprite;
        public string Title;
        public string Text;

        public CreditsPage(Sprite sprite, string title, string text)
        {
            Sprite = sprite;
            Title = title;
            Text = text;
        }

        public CreditsPage(Sprite sprite)
        {
            Sprite = sprite;
        }

        public CreditsPage(string title, string text)
        {
            Title = title;
            Text = text;
        }
    }
}
