/*
 * Toggle for one entry type. Its label is localized from the key "systemlog_filter_" plus the
 * type, and Active mirrors the toggle's state.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Systemlog.Scripts
{
	public class SystemlogFilter : MonoBehaviour 
	{
		public Toggle FilterToggle;
		
		public string Filter { get; private set; }
		public bool Active
		{
			get
			{
				return FilterToggle.isOn;
			}
		}

		public void SetFilter(string filter)
		{
			Filter = filter;
			SetFilterToggleText(Loca.Get(string.Format("systemlog_filter_{0}", filter)));
		}

		private void SetFilterToggleText(string text)
		{
			// Sets the first Text found under the toggle, so the prefab's label must be that first
			// Text.
			FilterToggle.GetComponentInChildren<Text>().text = text;
		}
	}
}
