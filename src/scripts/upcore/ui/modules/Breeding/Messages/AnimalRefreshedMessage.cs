/*
 * Bus message carrying the animal whose breeding cooldown RefreshAnimalRequest has just reset.
 */
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Breeding.Messages
{
	public class AnimalRefreshedMessage : MessageBase
	{
		public AnimalRefreshedMessage (object sender, AnimalDataProvider animal) : base (sender)
		{
			Animal = animal;
		}

		public AnimalDataProvider Animal {
			get;
			private set;
		}
	}
}
