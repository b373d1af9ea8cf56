/*
 * Settings for generating GrantXpAction instances, as the ActionGenerator attribute links them. It
 * holds an XP range and a flag for scaling by user level, all read from JSON.
 */
using System.ComponentModel;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Triggers.Actions.Generation;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
	[ActionGenerator(typeof(GrantXpAction))]
    public class GrantXpRangeAction : VOGeneratableAction
    {
		/// <summary>
		/// Newtonsoft.Json sets only keys present in the JSON, so missing keys keep a range of
		/// exactly 1 to 1 with level scaling switched on.
		/// </summary>
		public GrantXpRangeAction()
		{
			MinAmount = 1;
			MaxAmount = 1;
			ScaleWithLevel = true;
		}

	    [JsonProperty("min_amount")]
	    public int MinAmount { get; set; }

		[JsonProperty("max_amount")]
	    public int MaxAmount { get; set; }

	    [JsonProperty("scale_with_level")]
		[Description("If true the xp will be increased with the level of the user.")]
		public bool ScaleWithLevel { get; set; }
    }
}
