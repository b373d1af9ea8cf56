/*
 * Turns raw JSON into IEntryData for one entry type, and formats entries of that type as messages.
 */
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Systemlog {
    public interface IEntryDataProvider {
        string EntryDataType { get; }
        IEntryData GetEntryData(JToken data);
        string GetEntryDataMessage(IEntry entry);
    }
}
