namespace Horde.Simulation
{
	using System.Linq;
	using System.Collections.Generic;

	/// <summary>
	/// A simulation target aggregates internaly all the bodies, barricades, cluters which are in the simulation.
	/// It serves as a entry point for any <see cref="Solver"/>.
	/// </summary>
	public interface ISimulationTarget
	{
		/// <summary>
		/// Flat adding of a body to the simulation target.
		/// </summary>
		void Add(Body body);

		/// <summary>
		/// Flat removing of a body from the simulation target.
		/// </summary>
		bool Remove(Body body);

		/// <summary>
		/// A iterator over all internal bodies.
		/// </summary>
		IEnumerable<Body> Bodies { get; }

		/// <summary>
		/// Adds a barricade to the Target.
		/// </summary>
		void Add(Barricade barricade);

		/// <summary>
		/// Removes a barricade from the Target.
		/// </summary>
		void Remove(Barricade barricade);

        /// <summary>
        /// A iterator over all internal barricades.
        /// Note: may contain disposed barricades.
        /// Use after removing/collecting a accumulated set of barricades.
        /// </summary>
        IEnumerable<Barricade> Barricades { get; }

		/// <summary>
		/// A iterator over all internally accumulated contacts.
		/// Should be updated once every frame.
		/// </summary>
		IEnumerable<Contact> Contacts { get; }

		/// <summary>
		/// Initiates, an internal update of the <see cref="Contacts"/> set.
		/// Should be called once a frame, prior to solving or influence applying.
		/// </summary>
		void UpdateContacts();
	}
}
