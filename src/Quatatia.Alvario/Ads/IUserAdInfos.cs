using System;

namespace Quatatia.Alvario.Ads
{
    /// <summary>
    /// How many reward videos the user may still watch and the points watched so far (UserAdInfos).
    /// </summary>
    public interface IUserAdInfos
    {
        event Action EventVideosChanged;

        int MaxVideos { get; }
        int VideosLeft { get; }
        bool AdAvailable { get; }
        int VideoPoints { get; set; }

        void ExpireTrackedVideos();
        void VideoWatched();
    }
}
