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
        public void AnimalsAreBoughtTendedGrownAndFreed()
        {
            var state = _game.Server.State;
            var grass = Enclosure("enclosure_grass");
            var savanna = Enclosure("enclosure_savanna");
            var lions = Animals(savanna);

            // a rabbit bought from the shop into the grass enclosure
            var before = Animals(grass);
            Assert.True(Place("product_rabbit", 42, 23));
            var bought = Animals(grass).Except(before).Single();

            // the lions need care, food and play: the enclosure shows one need's pin at a time (care first), the
            // player taps it and cleans (CleanEnclosureInputMode), feeds a bucket of normal food (FeedingInputMode)
            // and plays (PlayingInputMode)
            var enclosure = savanna.GetModule<EnclosureDataProvider>();
            Func<NeedType, Pin> pin = need => UnityEngine.Object.FindObjectsOfType<Pin>()
                .FirstOrDefault(p => p.Config.PinProvider == savanna.GetModule<PinModule>() && p.Config.IconName == VOAnimalNeed.GetIcon(need));
            long xp = (long)state.User["current_xp"];
            _game.RunUntil(() => pin(NeedType.Care) != null);
            pin(NeedType.Care).OnClick();
            new CleanEnclosureCommand(enclosure).Execute();
            _game.RunUntil(() => pin(NeedType.Food) != null);
            pin(NeedType.Food).OnClick();
            var food = lions[0].Template.Needs.First(n => n.NeedType == NeedType.Food);
            Assert.True(_game.Service<IPaymentManager>().ExecuteRequest(new FeedEnclosureRequest(new VOPrice((uint)(food.BasePrice * lions.Length), Currency.Default), enclosure, FoodType.Normal)));
            _game.RunUntil(() => pin(NeedType.Play) != null);
            pin(NeedType.Play).OnClick();
            new PlayWithAnimalsCommand(enclosure).Execute();
            Assert.False(lions.Any(l => l.Data.AnyNeedActive()));
            // a need accelerated for premium (the feeding widget's fast forward button, the popup's "yes")
            var accelerate = new AccelerateFeedingRequest(savanna.GetModule<EnclosureNeedFoodModule>());
            accelerate.ShowConfirmationPopup("", "", n => _game.Service<IPaymentManager>().ExecuteRequest(accelerate));
            Confirm();

            // the young rabbit grows up (a popup shows it), the popup's button collects its reward; its gender is changed
            var young = Animals(grass).First(a => a.Id == "5f1a00000000000000000505");
            _game.RunUntil(() => !young.Owner.GetModule<AnimalGrowthModule>().IsBaby, 40);
            new CollectAnimalGrownRewardCommand(young).Execute();
            Gender gender = young.Data.Gender;
            Tap(young.Owner, icon => icon.EndsWith("_small"));
            Assert.NotEqual(gender, young.Data.Gender);
            Func<bool> grownOnServer = () => ServerAnimal(young.Id)["adult_time"] == null && (bool)ServerAnimal(young.Id)["adult_reward_granted"]
                && (string)ServerAnimal(young.Id)["Gender"] == young.Data.Gender.ToString();
            _game.RunUntil(grownOnServer, 20);

            // the grown rabbit is freed: its context menu's button, the popup's "free" (the animal to the warehouse),
            // then "yes"
            _popups.Clear();
            var removed = new List<GameEntityRemovedMessage>();
            _game.Service<IMessageBus>().Subscribe<GameEntityRemovedMessage>(m => removed.Add(m));
            Tap(young.Owner, icon => icon == "icon_free_animal");
            Assert.Equal(typeof(SellAnimalFromContextMenuNotification), _popups.Single().PopupType);
            young.CommitEntityRemoval();
            var product = removed.Single().UserProduct;
            new FreeAnimalCommand(product.ProductTemplate.GetExtensionData<ProductShopInfo>(), product.ProductTemplate.GetExtensionData<IConstructionPlan>(), 1, product).Execute();
            Assert.DoesNotContain(young, Animals(grass));
            Assert.Equal(0, _game.Service<IProductManager>().GetWarehouse().GetProductCount(product.ProductId));

            // on the server: the bought rabbit, the lions' needs met (with the XP of each need for each lion: normal
            // food twice, premium three times) and paid for, the freed rabbit gone
            var times = state.Park["enclosures"][0];
            _game.RunUntil(() => ServerAnimal(bought.Id) != null && ServerAnimal(young.Id) == null && accelerate.Response != null
                && new[] { "food_time", "care_time", "play_time" }.All(t => (long)times[t] > state.Clock() + 3000)
                && state.User["Warehouse"].All(p => (string)p["product_id"] != "product_rabbit" || (int)p["count"] == 0), 20);
            Assert.Equal(PaymentResultIdent.Success, accelerate.Response.Result);
            Assert.True((long)state.User["current_xp"] >= xp + 2 * (3 + 4 * 2 + 3 + 4 * 3));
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

        [Fact]
        public void ALionIsNotPlacedIntoAFullOrAWrongEnclosure()
        {
            var state = _game.Server.State;
            int lions = Animals(Enclosure("enclosure_savanna")).Length;

            Assert.False(Place("product_lion", 34, 22));
            Assert.False(Place("product_lion", 42, 23));

            Assert.Equal(lions, Animals(Enclosure("enclosure_savanna")).Length);
            Assert.DoesNotContain(Animals(Enclosure("enclosure_grass")), a => a.Template.Id == "lion");
            _game.RunFor(1);
            Assert.Equal(lions, state.Park["animals"].Count(a => (string)a["animal_id"] == "lion"));
        }
    }
}
