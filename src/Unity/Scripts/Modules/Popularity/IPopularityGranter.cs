/*
 * Implemented by whatever grants popularity, reporting that amount as an integer.
 */
namespace GalsaNia.Quatatia.Modules.Popularity
{
    public interface IPopularityGranter
    {
        int Popularity { get; }
    }
}
