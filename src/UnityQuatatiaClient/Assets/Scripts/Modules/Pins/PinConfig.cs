
/*
 * Settings object that describes one pin request: what to draw, for how long, where, and which
 * provider owns it. The render manager tracks these configs by reference. The constructor uses the
 * pin type as the icon name as well.
 */
namespace GalsaNia.Quatatia.Modules.Pins
{
    public class PinConfig
    {
        public PinBaseType PinBaseType;
        /// <summary>
        /// A new config is ignored while a visible config of the same provider has a higher Depth.
        /// </summary>
        public int Depth = 1;
        public PinSorting Sorting;
        /// <summary>
        /// Infinity means no time limit. A finite value also caps the pop-in and pop-out times.
        /// </summary>
        public float LifeTime = float.PositiveInfinity;
        public bool ShowOnScreen = true;
        public bool ShowOffSceen;
        public bool RemoveOnClick = true;
        public string PinType;
        public string IconName;
        public IPinProvider PinProvider;
        public int OffsetX;
        public int OffsetY;
        public bool ShowInForeignPark;
        public object Data;
        public bool ClickOnPress;
        public PinEffectColor PinEffectColor;

        public PinConfig(string pinType, PinBaseType pinBaseType = PinBaseType.StandardPin, float lifeTime = float.PositiveInfinity)
        {
            PinType = pinType;
            IconName = pinType;
            PinBaseType = pinBaseType;
            LifeTime = lifeTime;
        }

        private string _clickSound = "pin_click";

        public string ClickSound
        {
            get
            {
                return _clickSound;
            }
            set
            {
                _clickSound = value;
            }
        }
        public bool IsBurstPin = true;

        /// <summary>
        /// Copies only the fields listed below. Sorting, the offsets, ClickOnPress,
        /// ShowInForeignPark, IsBurstPin, PinEffectColor and the click sound keep their defaults in
        /// the copy.
        /// </summary>
        public PinConfig GetCopy()
        {
            var copy = new PinConfig(PinType, PinBaseType, LifeTime);
            copy.Depth = Depth;
            copy.IconName = IconName;
            copy.ShowOffSceen = ShowOffSceen;
            copy.ShowOnScreen = ShowOnScreen;
            copy.RemoveOnClick = RemoveOnClick;
            copy.PinProvider = PinProvider;
            copy.Data = Data;
            return copy;
        }
    }
}
