/*
 * Asks the care UI to show or hide for a care module; EnclosureCareUI stores the module either way
 * and binds its enclosure only when showing.
 */
using UnityEngine;

using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Enclosures;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Care {

	public class ToggleCareUIMessage : MessageBase {

		public ToggleCareUIMessage(object sender, EnclosureNeedCareModule enclosure, bool show) : base(sender) {
			Enclosure = enclosure;
			Show = show;
		}

		/// <summary>
		/// Null when CleanEnclosureInputMode's Commit hides the UI.
		/// </summary>
		public EnclosureNeedCareModule Enclosure { get; private set; }

		public bool Show { get; private set; }
	}
}
