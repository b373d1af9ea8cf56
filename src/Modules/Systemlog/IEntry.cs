/*
 * A timestamped, typed log entry whose payload is read back as a chosen IEntryData type.
 */
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Systemlog {
    public interface IEntry {
        EpochTime Time { get; }
        string Type { get; }
        T GetData<T>() where T : IEntryData;
    }
}
