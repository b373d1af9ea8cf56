using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;

namespace GalsaNia.Quatatia.Modules.Waste.Entities
{
    /// <summary>
    /// Builds the waste lying on the park's paths: a pin to collect it and its data provider,
    /// placed on the cell the waste was dropped on.
    /// </summary>
    public class WasteFactory : DataEntityFactory<VOWaste>
    {
        private readonly IWasteManager _wasteManager;

        public WasteFactory(IInstanceManager instanceManager, IMessageBus messageBus, IWasteManager wasteManager)
            : base(instanceManager, messageBus)
        {
            _wasteManager = wasteManager;
        }

        protected override void AddModules(GameEntity entity, VOWaste data)
        {
            base.AddModules(entity, data);

            var pinModule = new PinModule(_messageBus, _instanceManager, PinPosition.Transform);
            entity.AddModule(pinModule);
            entity.AddModule(new WasteDataProvider(data, _instanceManager.Current.PathManager, pinModule, _wasteManager));
        }

        protected override void ModifyEntity(GameEntity entity, VOWaste data)
        {
            base.ModifyEntity(entity, data);
            entity.Spatial.Init(data.CellX, data.CellY, entity.Spatial.LocalCells, data.CellZ);
            entity.CurrentState = GameEntityState.Active;
        }
    }
}
