/*
 * Declares how callers open and close the cross promotion and set its user, game and refresh
 * cooldown.
 */
namespace Alvario.Modules.CrossPromotion
{
    public interface ICrossPromotionModule
    {
        void OpenCrossPromotion();
        void CloseCrossPromotion();
        void SetUserID(string userID);
        void SetGameID(int gameID);
        void SetRefreshCooldownSeconds(float seconds);
    }
}
