namespace GalsaNia.Core.Game.Input
{
    /// <summary>Why an input mode is stopped. Commit and Confirm commit the mode's work, every other reason cancels it.</summary>
    public enum InputModeStop
    {
        Cancel,
        CANCELLED,
        Commit,
        Confirm,
        /// <summary>Another input mode was started.</summary>
        OUTER_INTERRUPT,
        /// <summary>A window was opened over the park.</summary>
        Overlay,
        AfterTransition,
        InputReset,
    }
}
