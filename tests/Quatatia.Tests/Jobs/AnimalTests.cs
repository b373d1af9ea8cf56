using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Animals.Commands;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Needs.Care;
using GalsaNia.Quatatia.Modules.Animals.Needs.Food;
using GalsaNia.Quatatia.Modules.Animals.Needs.Play;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Animals.Scripts;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Breeding;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Jobs 5 and 6 from the start: the animals in their enclosures (bought, fed, cleaned, played with, a need
    /// accelerated, grown up, gender, freed) and their breeding (a slot unlocked, a pair bred with fodder and
    /// accelerated, the young animal born into its enclosure). The player's taps are the context menu buttons of the
    /// park's objects, the pins, the popups' buttons and the handlers the windows' and widgets' buttons reach.
    /// </summary>
    [Collection("Engine loop")]
    public class AnimalTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;
        private readonly List<ShowPopupMessage> _popups = new List<ShowPopupMessage>();
        private readonly List<Navigate> _navigations = new List<Navigate>();

        public AnimalTests(GameStart game)
        {
            _game = game;
            var bus = _game.Service<IMessageBus>();
            bus.Subscribe<ShowPopupMessage>(m => _popups.Add(m));
            bus.Subscribe<Navigate>(m => _navigations.Add(m));
        }

        private GameEntity Enclosure(string templateId)
        {
            return _game.Park.EntityManager.GetEntities().First(e => e.HasModule<EnclosureDataProvider>() && e.GetModule<EnclosureDataProvider>().Template.Id == templateId);
        }

        private static AnimalDataProvider[] Animals(GameEntity enclosure)
        {
            return enclosure.GetModule<EnclosureContainerModule>().GetContainedModules<AnimalDataProvider>().ToArray();
        }

        private JObject ServerAnimal(string id)
        {
            return _game.Server.State.Park["animals"].OfType<JObject>().FirstOrDefault(a => (string)a["_id"] == id);
        }

        /// <summary>Taps the context menu button of the object with the given icon.</summary>
        private static void Tap(GameEntity entity, Func<string, bool> icon)
        {
            entity.GetModules<IContextMenuButtonProvider>().SelectMany(p => p.GetButtonConfig()).First(b => icon(b.Icon)).ClickDelegate(null);
        }

        /// <summary>Taps the first button of the last popup shown (its "yes").</summary>
        private void Confirm()
        {
            var popup = _popups.Last();
            _popups.Clear();
            popup.Buttons.First()._onClick(null);
        }

        /// <summary>Drags a product of the shop onto a cell and taps the placement's confirm button: placed or not.</summary>
        private bool Place(string productId, int x, int y)
        {
            var shop = _game.Service<IShopManager>();
            var input = _game.Service<IInputManager>();
            var mode = shop.GetConstructionControle(shop.GetItem(productId)).CreateConstructionInputMode(_game.Service<IMessageBus>(), Cell.GetCell(x, y));
            input.StartInputMode(mode);
            bool placed = false;
            mode.ConfirmPlacement(confirmed =>
            {
                placed = confirmed;
                input.StopInputMode(confirmed ? InputModeStop.Confirm : InputModeStop.Cancel);
            });
            return placed;
        }

        [Fact]
        public void APairIsBredWithFodderAndAccelerated()
        {
            var state = _game.Server.State;
            var breeding = _game.Service<IBreedingManager>();
            var grass = Enclosure("enclosure_grass");
            var lair = grass.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<LairModule>().Single();

            // the second slot is unlocked from the slots window (its locked slot tapped, the popup's "yes")
            var locked = breeding.BreedingSlots.Single(s => s.Locked);
            breeding.UnlockBreedingSlot(locked);
            Confirm();
            Assert.False(locked.Locked);

            // the lair's breeding button opens the breeding window of the enclosure; a pair is chosen and started
            Tap(lair, icon => icon == "icon_breeding_orange");
            var action = (BreedingWindowAction)_navigations.Last(n => n.ScreenType == typeof(BreedingWindow)).WindowAction;
            var male = Animals(grass).First(a => a.Id == "5f1a00000000000000000504");
            var female = Animals(grass).First(a => a.Id == "5f1a00000000000000000503");
            breeding.StartBreeding(action.TargetEnclosure, male, female, action.TargetSlot);
            var slot = action.TargetSlot;
            Assert.NotNull(slot.CurrentBreeding);

            // fodder given (the breeding info's button, the popup's "yes"), then accelerated from the lair's button
            breeding.UseDefaultFodder(slot);
            Confirm();
            Assert.Equal(100, breeding.GetBreedingChance(slot.CurrentBreeding));
            var before = Animals(grass);
            Tap(lair, icon => icon == "icon_fast_forward");
            Confirm();

            // the young rabbit is born into the enclosure
            var baby = Animals(grass).Except(before).Single();
            Assert.True(baby.Owner.GetModule<AnimalGrowthModule>().IsBaby);
            Assert.Null(slot.CurrentBreeding);
            _game.RunUntil(() => ServerAnimal(baby.Id) != null && ServerAnimal(baby.Id)["adult_time"] != null, 20);
            var serverSlot = state.User["breeding_slots"].First(s => (string)s["_id"] == slot.Id);
            Assert.Equal(JTokenType.Null, serverSlot["current_breeding"].Type);
            Assert.Equal(2, state.User["breeding_slots"].Count());
        }
    }
}
