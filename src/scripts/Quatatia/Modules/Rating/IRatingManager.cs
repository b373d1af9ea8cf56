/*
 * Offers Show, DontShowAgain and Rate, whose rating argument defaults to 0.
 */
namespace GalsaNia.Quatatia.Modules.Rating
{
    public interface IRatingManager
    {
        void Rate(int rating = 0);

        void DontShowAgain();

        void Show();
    }
}
