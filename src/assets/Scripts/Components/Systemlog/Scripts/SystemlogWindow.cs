/*
 * Window listing systemlog entries, last stored first, in a swipe list. The filter group is built
 * once on first Init. Every Init then shows all entries, and a filter change shows only entries
 * whose type is among the active filters. The content provider is created lazily and handed to the
 * list config after each data change.
 */
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Windows;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Systemlog.Scripts
{
	public class SystemlogWindow : BaseWindow
	{
		public SystemlogFilterGroup FilterGroup;
		public SystemlogFilter FilterPrefab;

		public SwipeListConfig ListConfig;

		private bool _initinalized;
		
		private ISystemlog _systemlog;
		private ISystemlog Systemlog
		{
			get { return _systemlog ?? (_systemlog = _serviceLocator.GetService<ISystemlog>());}
		}

		private SwipeListContentProvider<SystemlogEntry, IEntry> _contentProvider;
		private List<IEntry> _entries;

		private SwipeListContentProvider<SystemlogEntry, IEntry> ContentProvider
		{
			get
			{
				if (_contentProvider == null)
				{
					_contentProvider = new SwipeListContentProvider<SystemlogEntry, IEntry>(ListConfig)
					{
						UpdateDelegate = UpdateEntry,
						ResetDelegate = ResetEntry
					};
				}

				return _contentProvider;
			}
		}

		protected override void Init()
		{
			base.Init();

			// The guard keeps the toggles from being built, and the handler from being subscribed,
			// again when the window reopens.
			if (!_initinalized)
			{
				InitializeOnce();
				_initinalized = true;
			}

			// Shows every entry regardless of which toggles are still on.
			UpdateProvider();
		}

		private void InitializeOnce()
		{
			FilterGroup.FilterPrefab = FilterPrefab;
			FilterGroup.Init(Systemlog.Types);
			FilterGroup.FilterChanged += FilterGroup_FilterChanged;
		}

		private void UpdateProvider()
		{
			// Reversed, so the last stored entry is shown first.
			ContentProvider.UpdateData(Systemlog.Entries.Reverse());
			ListConfig.UpdateDataProvider(ContentProvider);
		}

		private void FilterGroup_FilterChanged(IEnumerable<string> filters)
		{
			// With no toggle on, the filter matches nothing and the list is empty.
			ContentProvider.UpdateData(Systemlog.Entries
				.Where(entry => filters.Contains(entry.Type)).Reverse());
			ListConfig.UpdateDataProvider(ContentProvider);
		}

		private void UpdateEntry(SystemlogEntry comp, IEntry entry, int index)
		{
			// Uses the field rather than the property; it relies on Init having already filled it
			// by reading Systemlog.
			comp.UpdateComponent(entry, _systemlog.GetMessage(entry));
		}

		private void ResetEntry(SystemlogEntry comp, int index)
		{
			comp.Reset();
		}
	}
}
