/*
 * Tooltip trigger that builds a ToolTipConfig from an ITextToolTipProvider on the same GameObject,
 * or from two localization keys when there is none. It passes itself as the config's trigger so
 * the manager can notify it and match it when hiding.
 */
namespace GalsaNia.Quatatia.Modules.ToolTips
{
    using Services;
    using UnityEngine;

    public class TextToolTipTrigger : BaseToolTipTrigger
    {
        public string TextLocaKey;

        public string TitleLocaKey;

        private ITextToolTipProvider _textProvider;

        protected override void Awake()
        {
            base.Awake();
            // Looked up once in Awake, so a provider added later is not seen and the loca keys are
            // used instead.
            _textProvider = GetComponent<ITextToolTipProvider>();
        }

        protected override void CreateToolTip(Vector2 position)
        {
            if (_textProvider != null)
            {
                ToolTipManager.Instance.ShowToolTip(
                        new ToolTipConfig(
                                _textProvider.ToolTipTitle,
                                _textProvider.ToolTipText,
                                this),
                        position);
            }
            else
            {
                ToolTipManager.Instance.ShowToolTip(
                        new ToolTipConfig(
                                Loca.Get(TitleLocaKey),
                                Loca.Get(TextLocaKey),
                                this),
                        position);
            }
        }
    }
}
