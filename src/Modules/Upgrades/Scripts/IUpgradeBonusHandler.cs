/*
 * An internal handler that applies one upgrade bonus template.
 */
namespace GalsaNia.Quatatia.Modules.Upgrades
{
    internal interface IUpgradeBonusHandler
    {
        void ApplyBonus(VOUpgradeBonusTemplate bonus);
    }
}
