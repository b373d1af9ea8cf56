/*
 * Supplies the photo tool's context-menu button once the PhotoShare feature is unlocked. Clicking
 * it publishes PhotoModeMessage, which PhotoShareUi handles by starting photo mode.
 */
using JetBrains.Annotations;

namespace GalsaNia.Quatatia.Modules.PhotoShare
{
    using System.Collections.Generic;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Input.ContextMenu;
    using GalsaNia.Quatatia.Input.Scripts;
    using GalsaNia.Quatatia.Modules.Unlocking;
    using GalsaNia.Quatatia.Park.EntityModules;
    using GalsaNia.Quatatia.Services;

    /// <summary>
    /// A module used to register the photo tool
    /// </summary>
    [UsedImplicitly]
    public class PhotoShareModule : IContextMenuButtonProvider
    {
        private readonly IMessageBus _messageBus;
        private readonly IUnlockManager _unlockManager;
        
        public PhotoShareModule(IMessageBus bus, IUnlockManager unlockManager)
        {
            _messageBus = bus;
            _unlockManager = unlockManager;
        }

        /// <summary>
        /// A lazy iterator, so the unlock check runs on each enumeration and yields no button or
        /// exactly one.
        /// </summary>
        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.PhotoShare))
            {
                var buttonMove = new ContextMenuButtonConfig();
                buttonMove.Icon = "icon_take_screenshot";
                buttonMove.ToolTip = Loca.Get("advisor_context_tt_photo");
                // The context menu closes when the button is clicked.
                buttonMove.CloseOnClick = true;
                buttonMove.ClickDelegate = GotoPhoto;
                yield return buttonMove;
            }
        }
        private void GotoPhoto(ContextMenuButton button)
        {
            //Notify to prepare for screenshot
            _messageBus.Publish(new PhotoModeMessage(this));
        }
    }
}
