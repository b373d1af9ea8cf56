/*
 * Button handler that caches the message bus in Awake; ShowSettingsWindow publishes a Navigate
 * showing InfoWindow as an overlay, the same request MenuButtons.ShowSettings sends.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using UnityEngine;

public class SettingsButton : MonoBehaviour
{

    IMessageBus _bus;

    private void Awake()
    {
        _bus = ServiceLocator.Instance.GetService<IMessageBus>();
    }

    public void ShowSettingsWindow()
    {
        _bus.Publish(new Navigate(this, typeof(InfoWindow), GalsaNia.Quatatia.NavigateAction.Show, WindowMode.ShowOverlay));
    }
}
