/*
 * Implements a debug command that shifts park timers by a fixed span given in minutes.
 * ExecuteCommand moves the park state's last simulation update back by that span. It then walks
 * the animals, buildings, decorations and enclosures of the main instance's entity manager, plus
 * the employee teams and breeding slots, and passes the span to Subtract on each timer that is not
 * null. AddTransferData sends the same span to the server in seconds, so the local update and the
 * request carry one value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Scripts.Debugging.Commands {

    /// <summary>
    /// Reduces all running action runtimes
    /// </summary>
    public class DebugSkipTimeCommandHandler : AbstractDebugCommandHandler {

        /// <summary>
        /// The skip span is set once in the constructor and shared by the local timer updates and
        /// the transfer data.
        /// </summary>
        private TimeSpan _timeToSkip;

        /// <summary>
        /// The argument is in minutes; for example, 90 gives a span of 1 h 30 min, which is later
        /// sent as 5400 seconds.
        /// </summary>
        public DebugSkipTimeCommandHandler(int timeToSkip) {
            _timeToSkip = TimeSpan.FromMinutes(timeToSkip);
        }

        /// <inheritdoc/>
        public override string CommandName {
            get {
                return "debugSkipTime";
            }
        }

        /// <inheritdoc/>
        public override void ExecuteCommand() {
            var currentParkState = ServiceLocator.Instance.GetService<ParkSimulator>().GetCurrentParkState();
			// LastSimUpdate is reassigned with the earlier time, so the park state's last update
			// lies one span further in the past.
			currentParkState.LastSimUpdate = currentParkState.LastSimUpdate.Subtract(_timeToSkip);

            var currentInstance = ServiceLocator.Instance.GetService<IInstanceManager>().Main;

            // Each entity group is read from the main instance's entity manager by its type and
            // handled by a matching helper, while employees and breeding slots come from their own
            // services.
            UpdateAnimals(currentInstance.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS));
            UpdateBuildings(currentInstance.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS));
            UpdateDecorations(currentInstance.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS));
            UpdateEnclosures(currentInstance.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES));
            UpdateEmployees();
            UpdateBreedingSlots();
        }

        private void UpdateAnimals(IEnumerable<Core.Game.Entities.GameEntity> animals) {
            foreach (Core.Game.Entities.GameEntity animalEntity in animals) {
                VOAnimal animal = animalEntity.GetModule<AnimalDataProvider>().Data;
                // An animal has two timers, and each is touched only when it is set.
                if (animal.BreedingCooldown != null) {
                    animal.BreedingCooldown.Subtract(_timeToSkip);
                }
                if (animal.AdultTime != null) {
                    animal.AdultTime.Subtract(_timeToSkip);
                }
            }
        }

        private void UpdateBuildings(IEnumerable<Core.Game.Entities.GameEntity> buildings) {
            foreach(Core.Game.Entities.GameEntity buildingEntity in buildings) {
                VOBuilding building = buildingEntity.GetModule<BuildingDataProvider>().Data;
                if (building.CompletionTime != null) {
                    building.CompletionTime.Subtract(_timeToSkip);
                }
                if (building.Upgrades != null) {
                    // Only the first upgrade with a completion time is shifted, and later upgrades
                    // keep their times. The Any check keeps First from running on a list that has
                    // no timed upgrade.
                    if (building.Upgrades.Any((e) => e.CompletionTime != null)) {
                        building.Upgrades.First(e => e.CompletionTime != null).CompletionTime.Subtract(_timeToSkip);
                    }
                }
            }
        }

        private void UpdateDecorations(IEnumerable<Core.Game.Entities.GameEntity> decorations) {
            foreach(Core.Game.Entities.GameEntity decorationEntity in decorations) {
                VODecoration decoration = decorationEntity.GetModule<DecorationDataProvider>().Data;
                if (decoration.WaterTime != null) {
                    decoration.WaterTime.Subtract(_timeToSkip);
                }
                if(decoration.EventCurrencyDropTime != null) {
                    decoration.EventCurrencyDropTime.Subtract(_timeToSkip);
                }
            }
        }

        private void UpdateEnclosures(IEnumerable<Core.Game.Entities.GameEntity> enclosures) {
            foreach (Core.Game.Entities.GameEntity enclosureEntity in enclosures) {
                VOEnclosure enclosure = enclosureEntity.GetModule<EnclosureDataProvider>().Data;
                // An enclosure carries up to four timers, and each one is shifted on its own when
                // present.
                if (enclosure.CompletionTime != null) {
                    enclosure.CompletionTime.Subtract(_timeToSkip);
                }
                if (enclosure.CareTime != null) {
                    enclosure.CareTime.Subtract(_timeToSkip);
                }
                if (enclosure.FoodTime != null) {
                    enclosure.FoodTime.Subtract(_timeToSkip);
                }
                if (enclosure.PlayTime != null) {
                    enclosure.PlayTime.Subtract(_timeToSkip);
                }
            }
        }

        private void UpdateEmployees() {
            List<VOEmployeeTeam> employeeTeams = ServiceLocator.Instance.GetService<IEmployeeManager>().EmployeeTeams;
            foreach(VOEmployeeTeam employeeTeam in employeeTeams) {
                if (employeeTeam.ContractTime != null) {
                    employeeTeam.ContractTime.Subtract(_timeToSkip);
                }
            }
        }

        private void UpdateBreedingSlots() {
            IEnumerable<VOBreedingSlot> breedingSlots = ServiceLocator.Instance.GetService<IBreedingManager>().BreedingSlots;
            foreach(VOBreedingSlot breedingSlot in breedingSlots) {
                if (breedingSlot.CleaningTime != null) {
                    breedingSlot.CleaningTime.Subtract(_timeToSkip);
                }
                // The breeding timer lives on the slot's current breeding, so both the breeding
                // and its time must be present.
                if (breedingSlot.CurrentBreeding != null && breedingSlot.CurrentBreeding.BreedingTime != null) {
                    breedingSlot.CurrentBreeding.BreedingTime.Subtract(_timeToSkip);
                }
            }
        }

        /// <inheritdoc/>
        public override void AddTransferData(Dictionary<string, object> data) {
            // The span is sent as total seconds in a double; for example, a 30-minute skip adds
            // time_to_skip = 1800.
            data.Add("time_to_skip", _timeToSkip.TotalSeconds);
        }
    }

}
