using GalsaNia.Core.Messages;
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
        _bus.Publish(new Navigate(this, typeof(InfoWindow), GalsaNia.Core.Game.System.Navigation.NavigateAction.Show, WindowMode.ShowOverlay));
    }
}
