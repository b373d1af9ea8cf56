/*
 * Records one watched video on the ad manager's current UserAdInfos, and attaches the current Unix
 * time plus an MD5 hash of that time joined with a fixed suffix as transfer data.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Payment;

namespace Quatatia.Alvario.Ads
{
	internal class ReceiveAdVideoRewardsCommand : AbstractCommand
    {
	   IAdsManager _manager;
		   
        public ReceiveAdVideoRewardsCommand(IAdsManager manager)
        {
	        _manager = manager;
        }

        public override string CommandName { get { return "receiveVideoRewards"; } }
        
		protected override void ExecuteCommand()
        {
	        // Relies on AdInfos having been created by a login; adds one tracked video and one
	        // point.
	        _manager.AdInfos.VideoWatched();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
	        long time = DateUtils.ToUnixTime(System.DateTime.UtcNow);
	        data.Add("video_hash", MD5Helper.CalculateHash(time + "<VIDEO_HASH_SALT>"));
	        data.Add("timestamp", time);
        }
    }
}
