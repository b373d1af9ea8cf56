/*
 * An upgradable object with a string id, an upgrade stage, a construction flag, bonus application
 * per upgrade and an upgrade statistics update.
 */
namespace GalsaNia.Quatatia.Modules.Upgrades {
    public interface IUpgradable {
        string Id { get; }
        void ApplyBoni(VOUpgrade upgrade);
        int UpgradeStage { get; }
        bool UnderConstruction { get; }
        void IncreaseUpgradeTypeStatistics();
    }
}
