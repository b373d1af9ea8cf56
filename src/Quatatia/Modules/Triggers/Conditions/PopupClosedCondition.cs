/*
 * A trigger condition that counts popup closes: it subscribes to PopupClosedMessage and adds one
 * to Progress each time the closed popup's type name equals popup_type.
 */
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using System;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    public class PopupClosedCondition : VOCondition
    {
        [System.ComponentModel.TypeConverter(typeof(WonderlandEditor.PopupTypeConverter))]
        public string popup_type { get; set; }

        protected override int CalcProgress()
        {
            return 0;
        }

        protected override void Init()
        {
            Subscribe(_bus.Subscribe<PopupClosedMessage>(OnPopupClosed));
        }

        private void OnPopupClosed(PopupClosedMessage msg)
        {
            // Type.Name has no namespace, so popup_type must hold a bare class name, the same name
            // PopupManager uses to load prefabs.
            if (msg.PopupType.Name == popup_type)
            {
                Progress += 1;
            }
        }

        public override string GetTaskText()
        {
            return string.Empty;
        }

    }
}
