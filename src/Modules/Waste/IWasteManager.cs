/*
 * Tracks park waste. Spawning and removal come in default steps of 100. Waste can be reserved and
 * freed, distributed to bins with an int result, and dropped while pending. Pending and reserved
 * totals are floats.
 */
namespace GalsaNia.Quatatia.Modules.Waste {
    public interface IWasteManager {
        bool HasWaste();
        void ReserveWaste();
        void FreeReservedWaste();
        int DistributeWasteToBins(int amountToDistribute);
        void WasteSpawned(int amount = 100);
        void WasteRemoved(int amount = 100);
        void DropPendingWaste();
        float PendingWaste { get; }
        float ReservedWaste { get; }
    }
}
