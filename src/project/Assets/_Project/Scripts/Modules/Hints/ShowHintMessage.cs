
/*
 * Settings for one hint: its type key, text, optional icon, priority, lifetime and whether menu
 * buttons show. The defaults are no icon, no buttons, normal priority and a lifetime of 0.
 * LifeTime and ShowMenuButtons can still be changed after construction.
 */
namespace GalsaNia.Quatatia.Modules.Hints
{
	public class HintConfig
	{
		public HintConfig(string hintType, string text, string icon = null, bool showMenuButtons = false, 
			HintPriority priority = HintPriority.Normal, float lifeTime = 0f)
		{
			HintType = hintType;
			Icon = icon;
			Text = text;
			ShowMenuButtons = showMenuButtons;
			Priority = priority;
			LifeTime = lifeTime;
		}

		public string HintType { get; private set; }
		public string Icon { get; private set; }
		public string Text { get; private set; }
		public HintPriority Priority { get; private set; }
		public float LifeTime { get; set; }
		public bool ShowMenuButtons { get; set; }
	}
}
