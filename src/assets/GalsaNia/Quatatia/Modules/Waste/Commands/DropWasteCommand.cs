/*
 * Spawns waste entities and sends their records as transfer data. Built with an amount, it places
 * one piece per full 100 of that amount at randomly chosen visitors standing in the park, and
 * reports each piece to the waste manager. Built with a visitor's waste module, it drops exactly
 * one piece at that visitor's cell and tells the module it has dropped its waste. Each piece gets
 * a new MongoId, is created by the WasteFactory as a waste entity and is added to _spawnedWaste.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Visitors.Desires;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Waste
{
    public class DropWasteCommand : AbstractCommand
    {
        /// <summary>
        /// Shared by all instances of the command.
        /// </summary>
        private static Random _random = new Random();
        private IFactoryManager _factoryManager;
        private IWasteManager _wasteManager;
        private VisitorWasteModule _visitor;
        private int _wasteAmount;
        /// <summary>
        /// Filled during ExecuteCommand and sent as a whole under spawned_waste; it stays empty if
        /// nothing was spawned.
        /// </summary>
        private List<VOWaste> _spawnedWaste;
        
        public DropWasteCommand (int wasteAmount, IWasteManager wasteManager)
        {
            _wasteAmount = wasteAmount;
            _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            _spawnedWaste = new List<VOWaste>();
            _wasteManager = wasteManager;
        }

        public DropWasteCommand(VisitorWasteModule visitor, IWasteManager wasteManager)
        {
            _visitor = visitor;
            _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            _spawnedWaste = new List<VOWaste>();
            _wasteManager = wasteManager;
        }

        public override string CommandName { get { return "dropWaste"; } }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("spawned_waste", _spawnedWaste);
        }

        protected override void ExecuteCommand()
        {
            // _visitor is null only when the amount constructor was used.
            if (_visitor == null)
            {
                // Only entities with a desire module whose cell is inside the park count as
                // visitors here.
                List<Core.Game.Entities.GameEntity> visitors = _instanceManager.Main.EntityManager.GetEntities().Where(each => each.HasModule<VisitorDesireModule>() && each.Spatial.Cell.InPark()).ToList();
                // With no visitors in the park nothing spawns and the amount is not used.
                if (visitors.Count() <= 0)
                {
                    return;
                }

                // Spawns one piece per whole 100. An amount of 250 runs for i = 100 and 200 and
                // spawns two pieces; anything under 100 spawns none.
                for (int i = 100; i <= _wasteAmount; i += 100)
                {
                    // Picks with replacement, so one visitor can receive several pieces.
                    Core.Game.Entities.GameEntity visitor = visitors[_random.Next(0, visitors.Count())];

                    VOWaste waste = new VOWaste()
                    {
                        Id = Modules.Mongo.MongoId.CreateNew(),
                        CellX = visitor.Spatial.Cell.X,
                        CellY = visitor.Spatial.Cell.Y,
                        CellZ = visitor.Spatial.Cell.Z
                    };

                    Core.Game.Entities.GameEntity entity = _factoryManager.GetFactory<WasteFactory>().CreateEntity("waste", waste);
                    _instanceManager.Main.EntityManager.AddEntity(entity);

                    _spawnedWaste.Add(waste);

                    // Reported per piece, so in the 250 example the manager receives 100 twice.
                    _wasteManager.WasteSpawned(100);
                }
            }
            else
            {
                VOWaste waste = new VOWaste()
                {
                    Id = Modules.Mongo.MongoId.CreateNew(),
                    CellX = _visitor.Owner.Spatial.Cell.X,
                    CellY = _visitor.Owner.Spatial.Cell.Y,
                    CellZ = _visitor.Owner.Spatial.Cell.Z
                };

                _spawnedWaste.Add(waste);
                Core.Game.Entities.GameEntity entity = _factoryManager.GetFactory<WasteFactory>().CreateEntity("waste", waste);
                // Added to the visitor's own entity manager rather than to the main instance's.
                _visitor.Owner.EntityManager.AddEntity(entity);
                _visitor.WasteDropped();
            }
        }
    }
}
