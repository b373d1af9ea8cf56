/*
 * Shows a group of visitor desires as one UI entry: setting Desires refreshes the icon, count and
 * localized type name from the first desire, or hides the object when the list is null or empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Visitors.Desires;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Services;

namespace Assets.Quatatia.Modules.Visitors.Scripts
{
	public class VisitorDesireViewModel : ViewModelBehavior, ITextToolTipProvider
	{
		public Image DesireIcon;
		public Text DesireCount;
		public Text DesireTitle;
		
		List<VOVisitorDesire> _desires;

		public VisitorDesireViewModel()
		{
		}

		public List<VOVisitorDesire> Desires
		{
			get
			{
				return _desires;
			}
			set
			{
				_desires = value;
				Refresh();
			}
		}

        /// <summary>
        /// The tooltip reads the count and the first desire's type, so it needs a non-empty list.
        /// </summary>
        public string ToolTipTitle { get { return Loca.Get("tt_popup_visitor_info_desire", "amount", _desires.Count().ToString(), "desireType", Loca.Get("desire_type_" + _desires.FirstOrDefault().Template.DesireType.ToString().ToLower() + "_name")); } }
        public string ToolTipText { get { return string.Empty; } }

		void Refresh()
		{
			if (_desires == null || _desires.Count <= 0)
			{
				gameObject.SetActive(false);
				return;
			}
			else
				gameObject.SetActive(true);

			if (DesireIcon != null)
				DesireIcon.sprite = IconUtils.GetIcon(_desires.FirstOrDefault().Template.DesireType.GetIconName());

			if (DesireCount != null)
				DesireCount.text = _desires.Count().ToString();

			if (DesireTitle != null)
				DesireTitle.text = Loca.Get("desire_type_" + _desires.FirstOrDefault().Template.DesireType.ToString().ToLower() + "_name");
		}

		public void OnClick()
		{
			if (_desires == null || _desires.Count <= 0) return;

			// Passes the first desire to a DesireClicked handler on this object or a parent,
			// through Unity's SendMessageUpwards.
			SendMessageUpwards("DesireClicked", _desires.FirstOrDefault());
		}
	}
}
