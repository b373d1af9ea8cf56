using System;

namespace GalsaNia.Core.Game.Input
{
    /// <summary>
    /// Runs one input mode at a time. When no other mode runs, the default mode (the park's own input) is the
    /// current one.
    /// </summary>
    public interface IInputManager
    {
        event EventHandler OnInputModeChanged;

        /// <summary>The last cell given to the input modes.</summary>
        Cell CurrentCell { get; }

        /// <summary>Where (in park coordinates) the last touch the input handled was.</summary>
        float HandledTouchX { get; set; }

        float HandledTouchY { get; set; }

        /// <summary>Stops the current mode (OUTER_INTERRUPT) and starts the given one.</summary>
        void StartInputMode(IInputMode mode);

        /// <summary>Stops the current mode, committing it for Commit/Confirm and cancelling it otherwise; back to the default mode.</summary>
        void StopInputMode(InputModeStop reason = InputModeStop.Cancel);

        IInputMode GetCurrentInputMode();

        bool IsDefaultInputMode();

        /// <summary>Gives the cell under the pointer to the running mode and to the next one started.</summary>
        void InjectCurrentCell(Cell cell);
    }
}
