using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>The entity manager of a visited friend's park: it holds and answers like EntityManager but publishes nothing.</summary>
    public class SilentEntityManager : EntityManager
    {
        public SilentEntityManager(IMessageBus bus) : base(bus)
        {
        }

        protected override void Publish(MessageBase message)
        {
        }
    }
}
