/*
 * Response body holding the reward calendar templates sent by the server.
 */
using System;

namespace GalsaNia.Quatatia.Modules.RewardCalendar
{
	[Serializable]
	public class GetRewardCalendarTemplatesResponse
	{

		public VORewardCalendarTemplate[] Templates { get; set; }

	}
}
