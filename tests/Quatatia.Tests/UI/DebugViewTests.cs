/*
 * Checks the DebugView a bare GameObject gets: it starts on the index mode, offers a console mode,
 * keeps its modes in descending Priority order and switches through SetMode.
 */
using System.Linq;
using GalsaNia.Code.Scripts.DebugView;
using GalsaNia.Code.Scripts.DebugView.DebugModes;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.UI
{
    [Collection("Engine loop")]
    public class DebugViewTests
    {
        [Fact]
        public void TheDebugViewListsTheProgramsDebugModesMostImportantFirstAndStartsOnTheIndex()
        {
            var view = new GameObject("Debug").AddComponent<DebugView>();

            Assert.IsType<IndexDebugMode>(view.CurrentMode);
            Assert.Contains(view.Modes, mode => mode is ConsoleDebugMode);
            // OrderByDescending is stable, so this passes only if the list is already sorted by
            // Priority, with ties kept in their listed order.
            Assert.Equal(view.Modes.OrderByDescending(mode => mode.Priority).Select(mode => mode.Name), view.Modes.Select(mode => mode.Name));

            view.SetMode(view.Modes.OfType<ConsoleDebugMode>().First());
            Assert.IsType<ConsoleDebugMode>(view.CurrentMode);
            Object.Destroy(view.gameObject);
            PlayerLoop.Step();
        }
    }
}
