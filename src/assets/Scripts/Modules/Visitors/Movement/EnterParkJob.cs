/*
 * Queue job that walks a visitor to a ticket office's queued action spot. When the office's action
 * completes, it publishes a ReachedTicketOfficeMessage carrying the ticket price.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.TicketOffice;

using System.Linq;

using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Visitors.Movement
{
    public class EnterParkJob : WaitInQueueJob
    {
        private IMessageBus _bus;
        private float _ticketPrice;

        /// <summary>
        /// Only the office's first action spot is used, and it must be a QueuedActionSpot. First()
        /// throws if the office has no action spots at all.
        /// </summary>
        public EnterParkJob(GameEntity ticketOffice, IMessageBus bus, float ticketPrice, GameEntity visitor) : base(ticketOffice.GetModule<WorldActionSpotProviderModule>().ActionSpots.First() as QueuedActionSpot, visitor)
        {
            _bus = bus;
            _ticketPrice = ticketPrice;
        }

        protected override void OnActionDone()
        {
            _bus.Publish<ReachedTicketOfficeMessage>(new ReachedTicketOfficeMessage(this, _ticketPrice));
        }

        public override void Stop(GameEntity entity, IAgentController animator)
        {
            base.Stop(entity, animator);
            // After the base stop, a walk job toward a fixed world position is queued on the
            // visitor.
            entity.GetModule<AgentModule>().AddBehaviourJob(new FindPathJob(new Vector3(38, 0, 18), MoveSpeed.Walk), false);
        }
    }
}
