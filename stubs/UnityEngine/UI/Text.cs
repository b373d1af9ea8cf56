// Part of the Unity engine stand-in: Text, a UI label (its text and font settings kept as state).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle;
        [SerializeField] private TextAnchor m_Alignment;
        [SerializeField] private bool m_SupportRichText = true;
        [SerializeField] private bool m_ResizeTextForBestFit;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public FontStyle fontStyle
        {
            get { return m_FontStyle; }
            set { m_FontStyle = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public bool supportRichText
        {
            get { return m_SupportRichText; }
            set { m_SupportRichText = value; }
        }

        public bool resizeTextForBestFit
        {
            get { return m_ResizeTextForBestFit; }
            set { m_ResizeTextForBestFit = value; }
        }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set { m_LineSpacing = value; }
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get { return m_HorizontalOverflow; }
            set { m_HorizontalOverflow = value; }
        }

        public VerticalWrapMode verticalOverflow
        {
            get { return m_VerticalOverflow; }
            set { m_VerticalOverflow = value; }
        }

        /// <summary>Lines as laid out: here one per line break of the text (no wrapping, as no glyph is measured).</summary>
        public TextGenerator cachedTextGeneratorForLayout
        {
            get { return new TextGenerator(m_Text); }
        }

        /// <summary>No glyphs are laid out: the width is estimated from the character count.</summary>
        public virtual float preferredWidth
        {
            // For "Hello" at size 14 this gives 5 × 14 × 0.5 = 35, whatever the font. Unity
            // measures the glyphs of the font it is given.
            get { return m_Text.Length * m_FontSize * 0.5f; }
        }

        public virtual float preferredHeight
        {
            // The line count times the font size times the spacing. For "a\nb" at size 14 with
            // spacing 1 that is 2 × 14 × 1 = 28, with no extra lines from wrapping.
            get { return m_FontSize * m_LineSpacing * (1 + m_Text.Split('\n').Length - 1); }
        }
    }

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow
    }

    public enum VerticalWrapMode
    {
        Truncate,
        Overflow
    }
}

namespace UnityEngine
{
    public sealed class TextGenerator
    {
        private readonly List<UILineInfo> _lines = new List<UILineInfo>();

        internal TextGenerator(string text)
        {
            // Each line's height stays 0, where Unity's generator gives every line its height in
            // pixels.
            _lines.Add(new UILineInfo { startCharIdx = 0 });
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n')
                {
                    _lines.Add(new UILineInfo { startCharIdx = i + 1 });
                }
            }
        }

        public int lineCount
        {
            get { return _lines.Count; }
        }

        public IList<UILineInfo> lines
        {
            get { return _lines; }
        }
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
    }
}
