/*
 * Each frame shows the text from the IUpdateablePinInfoProvider in Config.Data, or the pin type
 * when there is none. The cached provider is replaced only when Data is non-null and differs.
 */
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public class UpdateableInfoPin : Pin
    {
        public Text TextComponent;

        private IUpdateablePinInfoProvider _myInfo;

        private void Update()
        {
            if (Config.Data != null && _myInfo != Config.Data as IUpdateablePinInfoProvider)
            {
                _myInfo = Config.Data as IUpdateablePinInfoProvider;
            }

            TextComponent.text = _myInfo == null ? PinType.ToString() : _myInfo.GetInfo();
        }
    }
}
