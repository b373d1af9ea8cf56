/*
 * Entity module for a gardener that only stores its owning entity. Its away-time work simulation
 * takes the absent seconds and does nothing with them.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using Random = System.Random;

namespace GalsaNia.Quatatia.Modules.Employees.Modules
{
    public class GardenerModule : IGameEntityModule
    {
        public GameEntity Owner { get; set; }

        public void SimulateWork(float absentSeconds) { }
    }
}
