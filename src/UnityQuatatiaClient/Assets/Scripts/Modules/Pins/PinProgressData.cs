/*
 * Plain holder of progress amounts and an optional finish time. ProgressPin reads it from
 * PinConfig.Data through IPinProgressProvider.
 */
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public class PinProgressData : IPinProgressProvider
    {
        public int CurrentProgressAmount { get; set; }
        public int MaxProgressAmount { get; set; }
        public bool AnimateProgress { get; set; }
        public EpochTime FinishTime { get; set; }
    }
}
