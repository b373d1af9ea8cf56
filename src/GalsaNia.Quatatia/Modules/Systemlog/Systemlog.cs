using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;

namespace GalsaNia.Quatatia.Modules.Systemlog
{
  public class Systemlog : InitializableService, ISystemlog
  {

    private Dictionary<string, IEntryDataProvider> _entryDataProvider = new Dictionary<string, IEntryDataProvider>();
    private List<Entry> _systemlog;

    public Systemlog(IMessageBus messageBus) : base(messageBus)
    {
      _bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
    }

    public IEnumerable<IEntry> Entries
    {
      get { return _systemlog.Cast<IEntry>(); }
    }

    public IEnumerable<string> Types
    {
      get { return _entryDataProvider.Keys; }
    }

    public void RegisterEntryDataProvider(IEntryDataProvider provider)
    {
      _entryDataProvider.Add(provider.EntryDataType, provider);
    }

    private void OnUserReceived(UserDataReceivedMessage response)
    {
      _systemlog = new List<Entry>(response.UserData.Systemlog);
      foreach (Entry entry in _systemlog)
      {
        if (_entryDataProvider.ContainsKey(entry.Type))
        {
          entry.Data = _entryDataProvider[entry.Type].GetEntryData(entry.JsonData);
          entry.JsonData = null;
        }
      }
    }

    public void AddLog(string type, IEntryData data)
    {
      _systemlog.Add(new Entry
      {
        Time = EpochTime.NOW(), 
        Type = type, 
        Data = data
      });
    }

    protected override void InitializeSelf()
    {
      IsInitializedSelf = true;
    }

    protected override void DeInitializeSelf()
    {
      
    }

    public string GetMessage(IEntry entry)
    {
      return _entryDataProvider.ContainsKey(entry.Type) ? _entryDataProvider[entry.Type].GetEntryDataMessage(entry) : String.Empty;
    }
  }
}
