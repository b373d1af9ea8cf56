/*
 * A StandardNotification with a text input; Init adds an InputField to this object when none was
 * assigned.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using UnityEngine.UI;
namespace GalsaNia.Assets.Quatatia.Modules.Notifications.Scripts
{
    public class InputNotification : StandardNotification
    {
        public InputField Input;

        protected override void Init()
        {
            base.Init();
            if (Input == null)
                Input = gameObject.AddComponent<InputField>();
        }
    }
}
