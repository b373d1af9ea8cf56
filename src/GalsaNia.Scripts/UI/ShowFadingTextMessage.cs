using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Scripts.UI
{
    /// <summary>
    /// Shows a text that fades out (a condition's progress, ...), in a fading text of the given type.
    /// </summary>
    public class ShowFadingTextMessage : MessageBase
    {
        public ShowFadingTextMessage(object sender, string text, float duration, float delay, FadingTextSortLayer sortLayer)
            : this(sender, typeof(FadingText), text, duration, delay, sortLayer)
        {
        }

        public ShowFadingTextMessage(object sender, Type fadingTextType, string text, float duration, float delay, FadingTextSortLayer sortLayer)
            : base(sender)
        {
            FadingTextType = fadingTextType;
            Text = text;
            Duration = duration;
            Delay = delay;
            SortLayer = sortLayer;
        }

        /// <summary>
        /// The fading text's type; its prefab bears the type's name.
        /// </summary>
        public Type FadingTextType { get; private set; }

        public string Text { get; private set; }

        public float Duration { get; private set; }

        public float Delay { get; private set; }

        public FadingTextSortLayer SortLayer { get; private set; }
    }
}
