/*
 * Toggle tied to one notification filter bit: on Awake it is checked when that bit is clear in the
 * current filter level, and IsActive reports the opposite, meaning the filter applies.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    [RequireComponent(typeof(Toggle))]
    public class NotificationFilterToggle : MonoBehaviour
    {
        private Toggle _toggle;
        public NotificationFilter Filter;

        void Awake()
        {
            _toggle = GetComponent<Toggle>();
            _toggle.isOn = (GalsaNia.Core.Service.ServiceLocator.Instance.GetService<ISettingsManager>().Settings.PopupNotificationFilterLevel & Filter) == 0;
        }

        public bool IsActive
        {
            get
            {
                return !_toggle.isOn;
            }
        }
    }
}
