/*
 * Carries the animal that was just fed; AnimalFeedingModule publishes it after a successful bucket
 * drag.
 */
using UnityEngine;

using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Park;

namespace GalsaNia.Quatatia.Modules.Animals.Needs {

	public class AnimalFeededMessage : MessageBase {

		public AnimalFeededMessage(object sender, AnimalDataProvider animal) : base(sender) {
			Animal = animal;
		}

		#region public

		public AnimalDataProvider Animal { get; private set; }

		#endregion
	}
}
