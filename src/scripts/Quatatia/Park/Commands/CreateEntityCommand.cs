/*
 * Places a park object and sends the placement to the command layer. ExecuteCommand plays the
 * entity's sound, gives it a new id when none was preset, marks it under construction, starts its
 * construction module if it has one, and publishes GameEntityBuiltMessage. AddTransferData sends
 * the template id, the cell coordinates, the rotation, the scale and the id as forced_id.
 */
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.Messages;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Commands
{
    public class CreateEntityCommand : AbstractCommand
    {
        protected string _name;
        protected ParkObjectDataProvider _entity;
        protected ISoundManager _soundManager;

        public CreateEntityCommand(ParkObjectDataProvider entity)
        {
            // The command name is taken from the entity's CreateAction.
            _name = entity.CreateAction;
            _entity = entity;
            _soundManager = ServiceLocator.Instance.GetService<ISoundManager>();
        }

        public MongoId NewId { get; set; }

        public MongoId ConstructionId { get; set; }

        protected override void ExecuteCommand()
        {
            _entity.PlaySound();

            // A NewId preset by the caller is kept. Otherwise a fresh id is created and written
            // into the entity data, so that the entity and forced_id agree.
            if (NewId == (string)null)
            {
                NewId = MongoId.CreateNew();
                _entity.Data.Id = NewId;
            }

            _entity.Owner.CurrentState = Core.Game.Entities.GameEntityState.UnderConstruction;

            // Entities without an EntityConstructionModule only get the state change.
            if (_entity.Owner.HasModule<GalsaNia.Quatatia.Modules.Construction.Entities.EntityConstructionModule>())
            {
                _entity.Owner.GetModule<GalsaNia.Quatatia.Modules.Construction.Entities.EntityConstructionModule>().StartConstruction();
            }

            _messageBus.Publish(new GameEntityBuiltMessage(this, _entity.Owner));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            ISpatialModule spatialModule = _entity.Owner.Spatial;
            data.Add("prototype_id", _entity.Template.Id);
            data.Add("cell_x", spatialModule.Cell.X);
            data.Add("cell_y", spatialModule.Cell.Y);
            data.Add("cell_z", spatialModule.Cell.Z);
            data.Add("rotation", _entity.Data.Rotation);
            data.Add("scale", _entity.Data.Scale);
            // Sends the id chosen on this side as forced_id, so the receiving side can use the
            // same id.
            data.Add("forced_id", NewId);
        }

        public override string CommandName
        {
            get { return _name; }
        }
    }
}
