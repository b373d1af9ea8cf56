/*
 * Counts a player's ad videos over a rolling day: each watch adds a timestamp and a point, expiry
 * drops timestamps older than 24 hours, and each change raises EventVideosChanged for listeners
 * such as the overview window.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;

namespace Quatatia.Alvario.Ads
{
	public class UserAdInfos : IUserAdInfos
	{
		int _videoPoints;
		List<EpochTime> _trackedVideos;

		int _maxVideos;

		public event Action EventVideosChanged;

		public UserAdInfos(List<EpochTime> trackedVideos, int videoPoints)
		{
			_trackedVideos = trackedVideos;
			_maxVideos = (int)Const.Get("videoads_daily");
			_videoPoints = videoPoints;
		}

		public int MaxVideos { get { return _maxVideos; } }

		/// <summary>
		/// With a daily limit of 5 and 3 tracked videos this is 2; more tracked videos than the
		/// limit give a negative value, and AdAvailable stays false.
		/// </summary>
		public int VideosLeft { get { return _maxVideos - _trackedVideos.Count; } }

		public bool AdAvailable { get { return VideosLeft > 0; } }

		public int VideoPoints
		{
			get
			{
				return _videoPoints;
			}
			set
			{
				_videoPoints = value;
				if(EventVideosChanged != null)
					EventVideosChanged();
			}
		}


		public void ExpireTrackedVideos()
		{
			EpochTime expirationDate = EpochTime.NOW();
			expirationDate.Subtract(new TimeSpan(24, 0, 0));

			_trackedVideos.RemoveAll(e => e < expirationDate);
			if (EventVideosChanged != null)
				EventVideosChanged();
		}

		public void VideoWatched()
		{
			_trackedVideos.Add(EpochTime.NOW());
			// The setter already raises EventVideosChanged, so a watch notifies listeners twice.
			VideoPoints += 1;
			if (EventVideosChanged != null)
				EventVideosChanged();
		}
	}
}
