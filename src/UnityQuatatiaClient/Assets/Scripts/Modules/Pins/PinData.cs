/*
 * Pairs a pin type string with a base sprite. Both are set in the constructor and can still be
 * changed afterwards.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public class PinData
    {
        public PinData(string _pinType, Sprite _baseSprite)
        {
            this.PinType = _pinType;
            this.BaseSprite = _baseSprite;
        }

        public string PinType { get; set; }
        public Sprite BaseSprite { get; set; }
    }
}
