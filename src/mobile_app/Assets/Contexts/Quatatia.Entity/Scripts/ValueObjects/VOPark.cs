/*
 * Holds one park as read by Newtonsoft.Json: its Mongo id, type, simulation progress, pending
 * waste, purchase info and one list per kind of park object. GetAllObjectsPackageWise walks seven
 * of those lists as separate groups, each viewed as VOParkObject, so callers can handle every
 * placed object group by group.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
	using GalsaNia.Quatatia.Modules.Animals.Park;
	using GalsaNia.Quatatia.Modules.Decoration;
	using GalsaNia.Quatatia.Modules.EnclosureDeco;
	using GalsaNia.Quatatia.Modules.EnclosureObjects;
	using GalsaNia.Quatatia.Modules.Employees;
	using GalsaNia.Quatatia.Modules.Enclosures;
	using GalsaNia.Quatatia.Modules.Grounds;
	using GalsaNia.Quatatia.Modules.Mongo;
	using GalsaNia.Quatatia.Modules.Visitors.Purchase;
	using GalsaNia.Quatatia.Modules.Waste.Entities;
	using GalsaNia.Quatatia.Park;
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class VOPark : IPark
	{
		[JsonProperty("_id")]
		public MongoId Id { get; set; }

		[JsonProperty("type")]
		public ParkType ParkType { get; set; }

		/// <summary>
		/// This member and last_sim_tick have no JsonProperty attribute, so they are matched to
		/// JSON keys by their own member names.
		/// </summary>
		public DateTime last_sim_update { get; set; }

		public int last_sim_tick { get; set; }

		[JsonProperty("pending_waste")]
		public float PendingWaste { get; set; }

		[JsonProperty("purchase_info")]
		public VOPurchaseInfo PurchaseInfo { get; set; }

		public List<VOAnimal> Animals { get; set; }
		public List<VOBuilding> Buildings { get; set; }
		public List<VODecoration> Decoration { get; set; }
		public List<VOEnclosure> Enclosures { get; set; }
		[JsonProperty("enclosure_objects")]
		public List<VOEnclosureObject> EnclosureObjects { get; set; }
		[JsonProperty("enclosure_decos")]
		public List<VOEnclosureDeco> EnclosureDecos { get; set; }
		public List<VOGround> Grounds { get; set; }
		[JsonProperty("employee_teams")]
		public List<VOEmployeeTeam> EmployeeTeams { get; set; }
		public List<VOWaste> Waste { get; set; }

		[JsonProperty("unlocked_extensions")]
		public List<string> UnlockedExtensions { get; set; }
		[JsonProperty("available_extensions")]
		public List<string> AvailableExtensions { get; set; }

		/// <summary>
		/// This is a lazy iterator, so each group is built only when the caller moves on to it. The
		/// order is buildings, decoration, animals, enclosure objects, enclosure decos, enclosures,
		/// grounds. Employee teams and waste are not included.
		/// </summary>
		public IEnumerable<IEnumerable<VOParkObject>> GetAllObjectsPackageWise()
		{
			yield return Buildings.Cast<VOParkObject>();
			yield return Decoration.Cast<VOParkObject>();
			yield return Animals.Cast<VOParkObject>();
			yield return EnclosureObjects.Cast<VOParkObject>();
			yield return EnclosureDecos.Cast<VOParkObject>();
			yield return Enclosures.Cast<VOParkObject>();
			yield return Grounds.Cast<VOParkObject>();
		}

	}
}
