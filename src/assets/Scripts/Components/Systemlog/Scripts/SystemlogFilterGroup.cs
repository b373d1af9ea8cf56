/*
 * Creates one filter toggle per entry type from the prefab. All toggles share a single
 * ToggleEvent, so a change to any of them raises FilterChanged with the types of every toggle that
 * is currently on.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Systemlog.Scripts
{
	public class SystemlogFilterGroup : GridLayoutGroup 
	{
		public SystemlogFilter FilterPrefab;

		public delegate void OnFilterChanged(IEnumerable<string> filters);

		public event OnFilterChanged FilterChanged;
		
		/// <summary>
		/// Each call adds another full set of toggles, so it is meant to run once.
		/// </summary>
		internal void Init(IEnumerable<string> types)
		{
			var tgGroup = new Toggle.ToggleEvent();
			tgGroup.AddListener(OnToggleChanged);

			foreach (var t in types)
			{
				var systemlogFilter = Instantiate(FilterPrefab, transform);
				systemlogFilter.SetFilter(t);
				// Replaces the toggle's event, so listeners set on the prefab's toggle no longer
				// fire.
				systemlogFilter.FilterToggle.onValueChanged = tgGroup;
			}
		}

		/// <summary>
		/// GetComponentsInChildren skips inactive objects, so filters on hidden children count as
		/// off.
		/// </summary>
		private IEnumerable<string> GetActiveFilters()
		{
			var filters = new List<string>();
			foreach (var filter in GetComponentsInChildren<SystemlogFilter>())
			{
				if(filter.Active)
					filters.Add(filter.Filter);
			}

			return filters;
		}

		private void OnToggleChanged(bool changed)
		{
			if(FilterChanged != null)
				FilterChanged(GetActiveFilters());
		}
	}
}
