/*
 * Collects log entries by type and data, lists the entries and their types, returns a message for
 * each entry, and accepts entry data providers.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Systemlog {

    public interface ISystemlog {
        void AddLog(string type, IEntryData data);
        void RegisterEntryDataProvider(IEntryDataProvider provider);
        IEnumerable<IEntry> Entries { get; }
        IEnumerable<string> Types { get; }

        string GetMessage(IEntry entry);
    }
}
