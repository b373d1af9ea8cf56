/*
 * A bus message with no payload, published when the photo notification is closed via its close
 * button, telling PhotoShareUi to restore the UI.
 */
namespace GalsaNia.Quatatia.Modules.PhotoShare
{
    using GalsaNia.Core.Messages;

    public class PhotoUiCloseMessage :MessageBase
    {
        public PhotoUiCloseMessage( object sender) : base (sender)
        {
        }
    }
}
