/*
 * Click handlers for the window menu. Each resolves the message bus and publishes a Show
 * navigation that opens one window as an overlay: info, settings, avatar, credits or
 * notifications.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Achievements.Scripts;
using GalsaNia.Quatatia.Modules.Avatar.Scripts;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Credits;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Items.ProductParts.Scripts;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Modules.Windows.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts {
    public class WindowMenuButtons : ViewModelBehavior
    {
        public void ShowInfos()
        {
            // recordInBreadcrumb is false here and in every handler below, while MenuButtons and
            // SettingsButton leave that argument at its default.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(InfoWindow), GalsaNia.Quatatia.NavigateAction.Show, WindowMode.ShowOverlay, recordInBreadcrumb:false));
        }

        public void ShowSettings()
        {
            // This opens SettingsWindow, whereas SettingsButton and MenuButtons.ShowSettings open
            // InfoWindow.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(SettingsWindow), GalsaNia.Quatatia.NavigateAction.Show, WindowMode.ShowOverlay, recordInBreadcrumb: false));
        }

        public void ShowAvatar()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(AvatarWindow), GalsaNia.Quatatia.NavigateAction.Show, WindowMode.ShowOverlay, recordInBreadcrumb: false));
        }

        public void ShowCredits()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(CreditsWindow), GalsaNia.Quatatia.NavigateAction.Show, WindowMode.ShowOverlay, recordInBreadcrumb: false));
        }

        public void ShowNotifications()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(NotificationsWindow), GalsaNia.Quatatia.NavigateAction.Show, WindowMode.ShowOverlay, recordInBreadcrumb: false));
        }
    }
}
