/*
 * Tests how the input manager switches modes, seen through a mode that logs each lifecycle call.
 * Starting a mode while another runs cancels and cleans up the running one first. Stopping with
 * Confirm commits instead of cancelling, and after any stop the default mode is current again. A
 * cell injected while no mode is running is handed to the next mode started, and only to that one.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using Xunit;

namespace Quatatia.Tests.Game
{
    public class InputManagerTests
    {
        private class RecordingMode : InputMode
        {
            private readonly string _name;
            private readonly List<string> _log;

            public RecordingMode(string name, List<string> log)
            {
                _name = name;
                _log = log;
            }

            public override void Start()
            {
                _log.Add(_name + " start");
            }

            protected override void CancelInternal()
            {
                _log.Add(_name + " cancel");
            }

            protected override void CommitInternal()
            {
                _log.Add(_name + " commit");
            }

            protected override void CleanUp()
            {
                _log.Add(_name + " cleanup");
            }

            protected override void OnCurrentCellSet(Cell cell, bool changed)
            {
                // Logs the cell and whether the manager marked it as changed.
                _log.Add(_name + " cell " + cell.X + "," + cell.Y + (changed ? " changed" : string.Empty));
            }
        }

        [Fact]
        public void StartingAModeStopsTheCurrentOneAndStoppingReturnsToTheDefault()
        {
            var manager = new InputManager();
            var log = new List<string>();
            int changes = 0;
            manager.OnInputModeChanged += (sender, args) => changes++;
            var park = new RecordingMode("park", log);
            manager.DefaultInputMode = park;
            var move = new RecordingMode("move", log);
            var feed = new RecordingMode("feed", log);

            manager.StartInputMode(move);
            manager.StartInputMode(feed);
            Assert.Same(feed, manager.GetCurrentInputMode());
            Assert.False(manager.IsDefaultInputMode());

            // Confirm makes feed commit rather than cancel before it is cleaned up.
            manager.StopInputMode(InputModeStop.Confirm);
            // The default mode is now current, and stopping it leaves it current. The log shows it
            // is neither cancelled nor cleaned up.
            manager.StopInputMode();

            Assert.Same(park, manager.GetCurrentInputMode());
            Assert.True(manager.IsDefaultInputMode());
            // The replaced mode runs cancel then cleanup, and the confirmed one runs commit then
            // cleanup. The default mode's Start is never logged.
            Assert.Equal(new[] { "move start", "move cancel", "move cleanup", "feed start", "feed commit", "feed cleanup" }, log);
            // Four changes are counted across the two starts and the two stops, including the stop
            // made while the default mode was current.
            Assert.Equal(4, changes);
        }

        [Fact]
        public void AnInjectedCellGoesToTheNextModeStarted()
        {
            var manager = new InputManager();
            var log = new List<string>();

            // No mode is running yet, so the cell is kept for the next mode started.
            manager.InjectCurrentCell(Cell.GetCell(3, 4));
            manager.StartInputMode(new RecordingMode("attract", log));
            manager.StopInputMode();
            manager.StartInputMode(new RecordingMode("pet", log));

            Assert.Equal(Cell.GetCell(3, 4), manager.CurrentCell);
            // The injected cell is delivered once, marked as changed, right after attract starts.
            // Pet, started later, gets no cell call even though CurrentCell still holds (3,4).
            Assert.Equal(new[] { "attract start", "attract cell 3,4 changed", "attract cancel", "attract cleanup", "pet start" }, log);
        }
    }
}
