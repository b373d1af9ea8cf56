/*
 * Keeps one running input mode, with a default mode standing in when none runs. Starting a mode
 * first stops any running non-default one as OUTER_INTERRUPT; stopping commits or cancels it and
 * falls back to the default. Each switch raises OnInputModeChanged. A cell injected through
 * InjectCurrentCell is stored and handed once to the next mode started.
 */
using System;

namespace GalsaNia.Core.Game.Input
{
    public class InputManager : IInputManager
    {
        private IInputMode _defaultMode;
        private IInputMode _current;
        private Cell _injectedCell;

        public event EventHandler OnInputModeChanged;

        public Cell CurrentCell { get; private set; }

        public float HandledTouchX { get; set; }

        public float HandledTouchY { get; set; }

        /// <summary>
        /// The mode that is current when no other runs (the park's own input); it is never started or stopped
        /// by the manager. Null until the park sets it.
        /// </summary>
        public IInputMode DefaultInputMode
        {
            get { return _defaultMode; }
            set
            {
                // If the default was current, the new default takes its place and listeners are
                // told; if another mode runs, it keeps running and only the fallback changes.
                bool wasDefault = IsDefaultInputMode();
                _defaultMode = value;
                if (wasDefault && _current != value)
                {
                    _current = value;
                    RaiseChanged();
                }
            }
        }

        public void StartInputMode(IInputMode mode)
        {
            if (mode == null)
            {
                throw new ArgumentNullException("mode");
            }
            if (!IsDefaultInputMode())
            {
                Stop(InputModeStop.OUTER_INTERRUPT);
            }
            _current = mode;
            mode.Start();
            // StopInputMode has already raised the change, so returning here avoids a second event
            // and keeps the stored cell for the next mode.
            if (_current != mode)
            {
                // the mode stopped itself while starting
                return;
            }
            var cell = _injectedCell;
            // Cleared so that each injected cell reaches only one started mode.
            _injectedCell = null;
            if (cell != null)
            {
                mode.SetCurrentCell(cell);
            }
            RaiseChanged();
        }

        public void StopInputMode(InputModeStop reason = InputModeStop.Cancel)
        {
            if (!IsDefaultInputMode())
            {
                Stop(reason);
                RaiseChanged();
            }
        }

        public IInputMode GetCurrentInputMode()
        {
            return _current;
        }

        public bool IsDefaultInputMode()
        {
            // A null current counts as default, so Stop only ever runs with a non-null mode.
            return _current == null || _current == _defaultMode;
        }

        public void InjectCurrentCell(Cell cell)
        {
            CurrentCell = cell;
            // Stored even while a mode runs, so that mode gets the cell now and the next started
            // one gets it too.
            _injectedCell = cell;
            if (!IsDefaultInputMode())
            {
                _current.SetCurrentCell(cell);
            }
        }

        private void Stop(InputModeStop reason)
        {
            var mode = _current;
            // Switched before Commit or Cancel, so a mode that calls StopInputMode from inside
            // them finds the default current, and that call does nothing.
            _current = _defaultMode;
            if (reason == InputModeStop.Commit || reason == InputModeStop.Confirm)
            {
                mode.Commit();
            }
            else
            {
                mode.Cancel();
            }
        }

        private void RaiseChanged()
        {
            var handler = OnInputModeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
