/*
 * Breeding runs around slots. It opens the slot and breeding windows, starts a breeding for a male
 * and a female in an enclosure, and then accelerates, finishes and cleans up, or speeds up the
 * cleaning. It also applies default or premium fodder and unlocks slots. Queries cover slot
 * templates and prices, animal cooldown and breeding state, and chances.
 */
namespace GalsaNia.Quatatia.Modules.Breeding
{
	using System.Collections.Generic;
	using GalsaNia.Quatatia.Modules.Animals.Park;
	using GalsaNia.Quatatia.Modules.Enclosures;
	using GalsaNia.Quatatia.Modules.Mongo;
	using GalsaNia.Quatatia.Payment;

	public interface IBreedingManager
	{
		BreedingValidationHelper ValidationHelper { get; }
		
		IEnumerable<VOBreedingSlot> BreedingSlots { get; }

		VOBreedingSlotTemplate GetTemplate (string id);

		/// <summary>
		/// The selected slot is optional and defaults to null.
		/// </summary>
		void ShowBreedingSlotsWindow(VOBreedingSlot selectedSlot = null);

		void ShowBreedingWindow(EnclosureDataProvider targetEnclosure, VOBreedingSlot targetSlot);

		void RefreshAnimalCooldown (AnimalDataProvider animal);

		/// <summary>
		/// Takes the two parents as separate male and female parameters, plus the enclosure and the
		/// target slot.
		/// </summary>
		void StartBreeding(EnclosureDataProvider enclosure, AnimalDataProvider male, AnimalDataProvider female, VOBreedingSlot slot);

		void AccelerateBreeding (VOBreedingSlot slot);

		void FinishBreeding (VOBreedingSlot slot);

		void CleanUpBreeding (VOBreedingSlot slot);

		void AccelerateCleaning (VOBreedingSlot slot);

		void UseDefaultFodder (VOBreedingSlot slot);

		void UsePremiumFodder (VOBreedingSlot slot);

		void UnlockBreedingSlot (VOBreedingSlot slot);

		int GetBaseBreedingChance (VOBreedingProcess breeding);

		/// <summary>
		/// Takes the same process as GetBaseBreedingChance; both return whole-number chances.
		/// </summary>
		int GetBreedingChance (VOBreedingProcess breeding);

		bool IsAnimalBreeding(MongoId animalID);

		IBasePrice GetSlotPrice(VOBreedingSlot slot);
	}
}
