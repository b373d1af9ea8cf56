/*
 * A Text subclass that cuts assigned text to MaxLength characters plus an ellipsis, while keeping
 * the full string for the tooltip title and for toggling. Setting text stores the raw value and
 * resets to the shortened view. ToggleLimited switches between full and shortened display. OnClick
 * forwards a message to the parent objects.
 */
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Scripts.UI
{
    public class LimitedLengthText : Text, ITextToolTipProvider
    {
        private bool _showFullText;
        private string _text;

        public int MaxLength = 5;

        public override string text
        {
            get
            {
                return base.text;
            }

            set
            {
                // Each new value starts shortened, even if the previous value was showing in full.
                _showFullText = false;
                _text = value;
                CheckTextLength();
            }
        }

        public void ToggleLimited()
        {
            _showFullText = !_showFullText;
            CheckTextLength();
        }

        private void CheckTextLength()
        {
            if (_text == null)
            {
                return;
            }

            // With MaxLength 5, "Elephant" becomes "Eleph..." and "Lion" stays as it is. A string
            // of exactly 5 characters is not cut.
            if (!_showFullText && _text.Length > MaxLength)
            {
                base.text = _text.Substring(0, MaxLength) + "...";
            }
            else
            {
                base.text = _text;
            }
        }

        #region Implementation of ITextToolTipProvider

        public string ToolTipTitle
        {
            get { return _text; }
        }

        public string ToolTipText { get; private set; }
        
        #endregion

        public void OnClick()
        {
            // Calls OnLimitedLengthTextClick on the components of this object and of every
            // ancestor.
            SendMessageUpwards("OnLimitedLengthTextClick");
        }
    }
}
