/*
 * Simple tooltip config that holds a title, body text and the trigger that asked for the tooltip.
 */
namespace GalsaNia.Quatatia.Modules.ToolTips
{
    public class ToolTipConfig : IToolTipConfig
    {
        public ToolTipConfig(string title, string text, BaseToolTipTrigger trigger)
        {
            Title = title;
            Text = text;
            Trigger = trigger;
        }

        /// <summary>
        /// ToolTipManager loads the prefab at Prefabs/UI/ToolTips/ plus this name. Subclasses
        /// override it to pick a different view prefab.
        /// </summary>
        public virtual string PrefabName
        {
            get { return "StandardToolTip"; }
        }

        public string Title { get; private set; }

        public string Text { get; private set; }

        public BaseToolTipTrigger Trigger { get; private set; }
    }
}
