/*
 * Serializable wrapper holding the list of achievement templates from a reply.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Achievements.DataTransfer
{
	[Serializable]
	public class GetAchievementsResponse
	{
	
		public List<VOAchievement> Achievements { get; set; }
	}
}
