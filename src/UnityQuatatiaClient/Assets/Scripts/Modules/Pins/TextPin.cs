/*
 * Each frame shows Config.Data as text, or the pin type when Data is null.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public class TextPin : Pin
    {
        public Text textComponent;

        private void Update()
        {
            textComponent.text = Config.Data == null ? PinType.ToString() : Config.Data.ToString();
        }
    }
}
