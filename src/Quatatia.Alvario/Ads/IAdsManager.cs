/*
 * Ad state plus commands to show ads and redeem video points.
 */
namespace Quatatia.Alvario.Ads
{
    public interface IAdsManager
    {
        IUserAdInfos AdInfos { get; }

        void ShowVideoAd();
        void ShowAdsOverview();
        void RedeemVideoPoints();
    }
}
