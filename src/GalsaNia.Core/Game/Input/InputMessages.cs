using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Input
{
    /// <summary>An input mode was started and is now the current one.</summary>
    public class InputModeStartedMessage : MessageBase
    {
        public InputModeStartedMessage(object sender, IInputMode mode) : base(sender)
        {
            Mode = mode;
        }

        public IInputMode Mode { get; private set; }
    }

    /// <summary>An input mode was stopped, for the given reason.</summary>
    public class InputModeStoppedMessage : MessageBase
    {
        public InputModeStoppedMessage(object sender, IInputMode mode, InputModeStop reason) : base(sender)
        {
            Mode = mode;
            Reason = reason;
        }

        public IInputMode Mode { get; private set; }

        public InputModeStop Reason { get; private set; }
    }
}
