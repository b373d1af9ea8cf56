/*
 * A command that records whether a path connector is joined to an entrance and announces the
 * change on the message bus; the message type it publishes is declared here too. Execution writes
 * the flag onto the connector before publishing, so listeners reading the connector see the new
 * value. The transfer data reads the connector's own flag rather than the constructor argument.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public class PathConnectionChangedCommand : AbstractCommand
    {
        private IPathConnectorData _connector;
        private bool _connected;
        private GameEntity _entity;

        public PathConnectionChangedCommand(IPathConnectorData connector, bool connected, GameEntity entity)
        {
            _entity = entity;
            _connector = connector;
            _connected = connected;
        }

        public override string CommandName
        {
            get
            {
                return "pathConnectionChanged";
            }
        }

        protected override void ExecuteCommand()
        {
            _connector.ConnectedToEntrance = _connected;
            // The message carries the connector and the entity given to the constructor, with this
            // command as sender.
            _messageBus.Publish(new EntranceConnectionChangedMessage(this, _connector, _entity));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _connector.Id);
            data.Add("connected", _connector.ConnectedToEntrance);
        }
    }

    public class EntranceConnectionChangedMessage : MessageBase
    {
        public EntranceConnectionChangedMessage(object sender, IPathConnectorData connector, GameEntity entity) : base(sender)
        {
            Connector = connector;
            Entity = entity;
        }
        public IPathConnectorData Connector { get; private set; }
        public GameEntity Entity { get; private set; }
    }
}
