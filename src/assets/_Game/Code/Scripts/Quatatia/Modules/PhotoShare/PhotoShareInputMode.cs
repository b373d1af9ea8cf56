/*
 * The input mode used while taking a photo. Its only effects are turning off border scrolling and
 * reporting no hot zones; start, cancel, cleanup and commit do nothing.
 */
namespace GalsaNia.Quatatia.Modules.PhotoShare
{
    using GalsaNia.Core.Game;
    using GalsaNia.Core.Game.Input;
    using GalsaNia.Core.Messages;

    public class PhotoShareInputMode : InputMode
    {
        private readonly IInputManager _manager;
        private readonly IMessageBus _bus;

        public PhotoShareInputMode(IInputManager manager, IMessageBus bus)
        {
            _manager = manager;
            _bus = bus;
        }

        /// <summary>
        /// The camera does not scroll when the pointer reaches the screen edge.
        /// </summary>
        public override bool ShouldScrollAtBorder
        {
            get { return false; }
        }

        /// <summary>
        /// No cell counts as a hot zone while this mode runs.
        /// </summary>
        public override bool IsHotZone(Cell cell)
        {
            return false;
        }

        public override void Start()
        {
        }

        protected override void CancelInternal()
        {
        }

        protected override void CleanUp()
        {
        }

        protected override void CommitInternal()
        {
        }
    }
}
