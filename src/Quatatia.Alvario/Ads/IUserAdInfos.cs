/*
 * Ad availability and video points, plus an event when videos change.
 */
using System;

namespace Quatatia.Alvario.Ads
{
    public interface IUserAdInfos
    {
        event Action EventVideosChanged;

        bool AdAvailable { get; }
        int VideoPoints { get; }

        void VideoWatched();
    }
}
