/*
 * Standard tooltip view that fills a title label and a body label from a ToolTipConfig.
 */
namespace GalsaNia.Quatatia.Modules.ToolTips
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ToolTipView : BaseToolTipView<ToolTipConfig>
    {
        public Text Title;

        public Text Text;

        public bool IsActive
        {
            get { return gameObject.activeSelf; }
        }

        public override void SetData(ToolTipConfig data)
        {
            Title.text = data.Title;
            // Each label's object is hidden when its string is empty, so a tooltip without a title
            // shows only the body.
            Title.gameObject.SetActive(!string.IsNullOrEmpty(data.Title));
            Text.text = data.Text;
            Text.gameObject.SetActive(!string.IsNullOrEmpty(data.Text));
        }
    }
}
