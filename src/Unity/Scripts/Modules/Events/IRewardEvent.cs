/*
 * An event exposing a single reward template through its Rewards property.
 */
namespace GalsaNia.Quatatia.Modules.Events
{
    public interface IRewardEvent
    {
        VOEventRewardTemplate Rewards { get; }
    }
}
