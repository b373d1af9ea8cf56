/*
 * A bus message with no payload asking PhotoShareUi to enter photo mode.
 */
namespace GalsaNia.Quatatia.Modules.PhotoShare
{
    using GalsaNia.Core.Messages;

    public class PhotoModeMessage : MessageBase
    {
        public PhotoModeMessage ( object sender) : base (sender)
        {}
    }
}
