/*
 * Sends changes to an existing park object without acting locally. ExecuteCommand is empty, and
 * the transfer data holds the cell x and y, the rotation, the scale and the instance id.
 */
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park.Commands
{
    public class UpdateEntityCommand : AbstractCommand
    {
        protected string _name;
        protected ParkObjectDataProvider _entity;

        public UpdateEntityCommand(string name, ParkObjectDataProvider entity)
        {
            _name = name;
            _entity = entity;
        }

        protected override void ExecuteCommand()
        {
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // Only x and y are sent here, while the create command also sends z.
            data.Add("cell_x", _entity.Data.cell_x);
            data.Add("cell_y", _entity.Data.cell_y);
            data.Add("rotation", _entity.Data.Rotation);
            data.Add("scale", _entity.Data.Scale);
            data.Add("instance_id", _entity.Data.Id);
        }

        public override string CommandName
        {
            get { return _name; }
        }
    }
}
