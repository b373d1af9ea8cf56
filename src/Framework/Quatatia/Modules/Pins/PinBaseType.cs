/*
 * Pin base styles, numbered from 0 by position, so inserting a member shifts the number of every
 * later one.
 */
namespace GalsaNia.Quatatia.Modules.Pins
{
    public enum PinBaseType
    {
        StandardPin,
        WaterPlantPin,
        RedPin,
        AccelerationPin,
        MoodPin,
        WastePin,
        GreenPin,
        OrangePin,
        SpeechBubble,
        SpeechBubbleGreen,
        ThoughtBubble,
        NoPinBase,
        ProgressPin,
        RaisingPin,
        TimerPin,
        ColletEventDecoPin
    }
}
