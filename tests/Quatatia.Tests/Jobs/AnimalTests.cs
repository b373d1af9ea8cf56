using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Needs.Care;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Animals.Scripts;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.Commands;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Breeding;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Scripts;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Jobs 5 and 6 from the start: the animals in their enclosures (bought, fed, cleaned, played with, a need
    /// accelerated, grown up, gender, freed, stored; a toy and a feeding trough placed, charged, meeting the need that
    /// comes due, their XP collected) and their breeding (a slot unlocked, a pair bred with fodder and
    /// accelerated, the young animal born into its enclosure, a parent's and the slot's rest refreshed). The player's
    /// taps are the pins over the park, the widgets a pin opens (the care cursor dragged over the enclosure's dirt, a
    /// feeding bucket over the animals, taps on the park for the ball: each finds what it points at by the game's ray
    /// cast), the context menu buttons of the park's objects, the popups' buttons and the handlers the windows' buttons
    /// reach.
    /// </summary>
    [Collection("Engine loop")]
    public class AnimalTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;
        private readonly List<ShowPopupMessage> _popups = new List<ShowPopupMessage>();

        public AnimalTests(GameStart game)
        {
            _game = game;
            _game.Service<IMessageBus>().Subscribe<ShowPopupMessage>(m => _popups.Add(m));
        }

        private GameEntity Enclosure(string templateId)
        {
            return _game.Park.EntityManager.GetEntities().First(e => e.HasModule<EnclosureDataProvider>() && e.GetModule<EnclosureDataProvider>().Template.Id == templateId);
        }

        private static AnimalDataProvider[] Animals(GameEntity enclosure)
        {
            return enclosure.GetModule<EnclosureContainerModule>().GetContainedModules<AnimalDataProvider>().ToArray();
        }

        /// <summary>The animal walks within its enclosure: it leaves its cell for another of the enclosure's (within a
        /// minute of real time: a loaded machine runs fewer frames in it, and both walks timed out at 30 s in a run
        /// beside two other game loops).</summary>
        private void Walks(AnimalDataProvider animal, GameEntity enclosure)
        {
            Cell start = animal.Owner.Spatial.Cell;
            _game.RunUntil(() => animal.Owner.Spatial.Cell != start, 60);
            Assert.Contains(animal.Owner.Spatial.Cell, enclosure.Spatial.OccupiedCells);
        }

        /// <summary>What stands in the enclosure (its objects, its animals) stands on its cells: on the client at once,
        /// on the server once the enclosure's update has come (its cell and turn as the client's, each content's turn
        /// too).</summary>
        private void Inside(GameEntity enclosure)
        {
            var contents = enclosure.GetModule<EnclosureContainerModule>().GetContainedObjects().ToList();
            Assert.All(contents, c => Assert.Subset(new HashSet<Cell>(enclosure.Spatial.OccupiedCells), new HashSet<Cell>(c.Spatial.OccupiedCells)));
            string id = enclosure.GetModule<EnclosureDataProvider>().Id;
            var park = _game.Server.State.Park;
            Func<JToken[]> held = () => park["animals"].Concat(park["enclosure_objects"]).Concat(park["enclosure_decos"]).Where(o => (string)o["enclosure_instance_id"] == id).ToArray();
            JToken server = park["enclosures"].First(e => (string)e["_id"] == id);
            _game.RunUntil(() => (int)server["cell_x"] == enclosure.Spatial.Cell.X && (int)server["cell_y"] == enclosure.Spatial.Cell.Y
                && (float)server["rotation"] == enclosure.Spatial.Rotation && held().Length == contents.Count
                && held().All(o => enclosure.Spatial.OccupiedCells.Contains(Cell.GetCell((int)o["cell_x"], (int)o["cell_y"]))), 20);
            Assert.All(contents, c => Assert.Equal(c.Spatial.Rotation, (float)held().Single(o => (string)o["_id"] == c.GetModule<IGameEntityDataProvider>().Id)["rotation"]));
        }

        private JObject ServerAnimal(string id)
        {
            return _game.Server.State.Park["animals"].OfType<JObject>().FirstOrDefault(a => (string)a["_id"] == id);
        }

        private static PointerEventData Pointer()
        {
            return new PointerEventData(EventSystem.current) { position = new Vector2(Screen.width / 2, Screen.height / 2) };
        }

        /// <summary>The popup showing, unless it is the one wanted: the player taps it away (a grown animal's popup
        /// by its button, which collects the animal's reward; the start's rewards and the like by closing them).</summary>
        private static INotification TapAway(INotificationData wanted)
        {
            INotification active = UnityEngine.Object.FindObjectOfType<PopupManager>().GetActiveNotification();
            if (active is AnimalGrownNotification)
            {
                GameStart.Tap((AnimalGrownNotification)active, ((AnimalGrownNotification)active).Grow);
                GameStart.Tap((AnimalGrownNotification)active, ((AnimalGrownNotification)active).Grow);
            }
            else if (active != null && active.GetData() != wanted)
            {
                active.Close();
            }
            return active;
        }

        /// <summary>The popup of type T the last tap asked for, once it shows (the popups before it tapped away).</summary>
        private T Popup<T>() where T : Component, INotification
        {
            INotificationData data = _popups.Last(m => m.PopupType == typeof(T)).Data;
            INotification shown = null;
            _game.RunUntil(() => (shown = TapAway(data)) is T && shown.GetData() == data, 20);
            return (T)shown;
        }

        /// <summary>Where a stream of the player's random numbers stands: the client's (UpRand) or the stand-in's.</summary>
        private static long Stream(Type type, object owner)
        {
            return (long)type.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Single(f => f.Name == "_state" || f.Name == "_randomState").GetValue(owner);
        }

        /// <summary>Taps the first button (yes) of the popup the last tap asked for.</summary>
        private void Confirm()
        {
            StandardNotification popup = Popup<StandardNotification>();
            popup.ButtonGroup.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunFor(0.2);
        }

        /// <summary>Drags a product from its view in the shop window onto a cell and taps the placement's confirm
        /// button (BuildingTests.DragFromShop): placed or not (refused: the button cannot be tapped, the player cancels).</summary>
        private bool Place(string productId, int x, int y)
        {
            Func<int> animals = () => _game.Park.EntityManager.GetEntities().Count(e => e.HasModule<AnimalDataProvider>());
            int before = animals();
            bool confirmable = BuildingTests.DragFromShop(_game, productId, x, y);
            Assert.Equal(confirmable, animals() > before);
            return confirmable;
        }

        /// <summary>Where the player aims at an animal's model that another may stand before: a point of its body
        /// that the camera sees (its middle when none shows).</summary>
        private static Vector3 Seen(GameObject model)
        {
            Bounds body = model.GetComponentInChildren<Collider>().bounds;
            for (int i = 0; i < 64; i++)
            {
                Vector3 point = body.min + Vector3.Scale(body.size, new Vector3(i % 4, i / 4 % 4, i / 16) * 0.25f + Vector3.one * 0.125f);
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(WorldGUIUtils.WorldToScreenPoint(point)), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Animals"))
                    && hit.collider.transform.IsChildOf(model.transform))
                {
                    return point;
                }
            }
            return body.center;
        }

        [Fact]
        public void AnimalsAreBoughtTendedGrownAndFreed()
        {
            var state = _game.Server.State;
            var balance = _game.Service<IBalanceProvider>();
            var level = _game.Service<IUserLevelProvider>().Level;
            var grass = Enclosure("enclosure_grass");
            var savanna = Enclosure("enclosure_savanna");
            var lions = Animals(savanna);
            var enclosure = savanna.GetModule<EnclosureDataProvider>();

            // the young rabbit grows up (20 s into the start): its popup shows it grown, its button then collects
            // its reward (the popup is tapped so by whichever test meets it)
            var young = Animals(grass).First(a => a.Id == "5f1a00000000000000000505");
            _game.RunUntil(() => TapAway(null) == null && young.Data.AdultRewardGranted, 30);
            Assert.False(young.Owner.GetModule<AnimalGrowthModule>().IsBaby);

            // the lions need care, food and play: the enclosure shows one need's pin at a time (care first)
            Func<NeedType, Pin> pin = need => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.gameObject.activeInHierarchy
                && p.Config.PinProvider == savanna.GetModule<PinModule>() && p.Config.IconName == VOAnimalNeed.GetIcon(need));
            long xp = level.Xp;
            // the care pin pressed starts the cleaning: the care need has spawned its dirt on the enclosure's free
            // cells, and the care widget offers its fast forward (premium) while dirt is left; the player drags the
            // care cursor over each piece of dirt, which is scrubbed away
            _game.RunUntil(() => pin(NeedType.Care) != null);
            pin(NeedType.Care).OnPointerDown(Pointer());
            _game.RunFor(0.3);
            Assert.IsType<CleanEnclosureInputMode>(_game.Service<IInputManager>().GetCurrentInputMode());
            var care = savanna.GetModule<EnclosureNeedCareModule>();
            var dirt = UnityEngine.Object.FindObjectsOfType<DirtComponent>();
            Assert.Equal(care.SpawnedDirt, dirt.Length);
            Assert.All(dirt, d => Assert.Contains(d.transform.position.FromWorldToCell(), savanna.GetModule<BorderModule>().InnerCells));
            var fastForward = UnityEngine.Object.FindObjectOfType<EnclosureCareUI>().ButtonFastForward;
            PointerEventData finger = Pointer();
            finger.pointerDrag = UnityEngine.Object.FindObjectOfType<DragDropManager>().Cursor.gameObject;
            ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.beginDragHandler);
            foreach (var piece in dirt)
            {
                Assert.True(fastForward.gameObject.activeInHierarchy);
                GameStart.DragTo(finger, piece.transform.position);
                Assert.False(piece.gameObject.activeSelf);
                _game.RunFor(0.1);
            }
            ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.endDragHandler);
            Assert.Equal(care.SpawnedDirt, care.RemovedDirt);
            _game.RunUntil(() => _game.Service<IInputManager>().IsDefaultInputMode() && !lions.Any(l => l.Data.ActiveNeeds[NeedType.Care]), 10);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<DirtComponent>());
            // the food pin opens the feeding widget: its normal food bucket is dragged over each lion (the feeding
            // cursor takes the drag over from the bucket)
            _game.RunUntil(() => pin(NeedType.Food) != null);
            pin(NeedType.Food).OnPointerClick(Pointer());
            _game.RunFor(0.3);
            var bucket = UnityEngine.Object.FindObjectsOfType<FeedingBucket>().Single(b => b.FoodType == FoodType.Normal);
            finger = Pointer();
            finger.pointerDrag = bucket.gameObject;
            ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.beginDragHandler);
            // (over each lion still hungry, at what shows of it: another lion may stand before it)
            for (int round = 0; lions.Any(l => l.Data.ActiveNeeds[NeedType.Food]); round++)
            {
                Assert.True(round < 20, "the lions are not fed");
                foreach (var lion in lions.Where(l => l.Data.ActiveNeeds[NeedType.Food]).ToList())
                {
                    GameStart.DragTo(finger, Seen(((MeshRenderModule)lion.Owner.Renderer).PrefabInstance));
                    _game.RunFor(0.1);
                }
            }
            ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.endDragHandler);
            _game.RunUntil(() => _game.Service<IInputManager>().IsDefaultInputMode() && !lions.Any(l => l.Data.ActiveNeeds[NeedType.Food]), 10);
            // the play pin brings the ball; the player taps the park three times (down, up: a click), the ball
            // bounces to the lions
            _game.RunUntil(() => pin(NeedType.Play) != null);
            pin(NeedType.Play).OnPointerClick(Pointer());
            _game.RunFor(0.3);
            for (int i = 0; i < 3; i++)
            {
                ParkInputComponent.Instance.OnPointerDown(Pointer());
                ParkInputComponent.Instance.OnPointerUp(Pointer());
                ParkInputComponent.Instance.OnPointerClick(Pointer());
                _game.RunFor(0.3);
            }
            _game.RunUntil(() => _game.Service<IInputManager>().IsDefaultInputMode() && !lions.Any(l => l.Data.AnyNeedActive()), 10);
            // tended, the lions leave their sad state (the happy animation that they lack holds no mood back)
            _game.RunUntil(() => lions.All(l => l.AnimalMood == AnimalDataProvider.MoodState.Default
                && l.Owner.GetModule<AnimationModule>().Controller.CurrentStateName != "sad"), 5);
            // the XP of each need for each lion (care, normal food twice, play), once its effect has flown to the
            // level bar (the employees' work in the park may add to it meanwhile)
            int needXp = lions[0].Template.Needs.Sum(n => n.NeedType == NeedType.Food ? n.GetXpGain(FoodType.Normal) : n.Xp);
            _game.RunUntil(() => level.Xp >= xp + lions.Length * needXp, 5);

            // the grown rabbit's gender is changed from its context menu
            Gender gender = young.Data.Gender;
            _game.TapContextMenu(young.Owner, icon => icon.EndsWith("_small"));
            Assert.NotEqual(gender, young.Data.Gender);

            // a rabbit bought from the shop into the grass enclosure walks in it, then is freed: its context menu's
            // button, the popup's "free" (the animal to the warehouse), then "yes"
            var before = Animals(grass);
            Assert.True(Place("product_rabbit", 42, 23));
            var bought = Animals(grass).Except(before).Single();
            Walks(bought, grass);
            // the enclosure turned in its turn mode and the turn cancelled: every animal's model (the bred young
            // one's too) stands on its cell, in the enclosure
            _game.TapContextMenu(grass, "icon_drehen_verschieben");
            var buttons = UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>();
            GameStart.Tap(buttons.RotateButton.Button, buttons.Rotate);
            GameStart.Tap(buttons.CancelButton.Button, buttons.CancelInputMode);
            Assert.All(Animals(grass), a => Assert.Contains(((MeshRenderModule)a.Owner.Renderer).PrefabInstance.transform.position.FromWorldToCell(), grass.Spatial.OccupiedCells));
            // extended (the piece offered confirmed, the next cancelled), then moved and turned a quarter in its turn
            // mode and confirmed: what stands in it (the lair, the animals) moves and turns with it, on both sides;
            // moved home and turned back, the lair stands on its cell again
            var lair = grass.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<LairModule>().Single();
            Cell home = lair.Spatial.Cell;
            _game.TapContextMenu(grass, "icon_enlargen_enclosure");
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
            _game.RunFor(0.3);
            GameStart.Tap(buttons.CancelButton.Button, buttons.CancelInputMode);
            _game.RunFor(0.3);
            Walks(bought, grass);
            _game.TapContextMenu(grass, "icon_drehen_verschieben");
            _game.ClickPark(12, 28);
            GameStart.Tap(buttons.RotateButton.Button, buttons.Rotate);
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
            Inside(grass);
            // the lair's spot, where its animals go, in it too (before: the lair turned the other way than the cells,
            // facing the fence, its spot beyond it)
            Assert.Contains(lair.GetModule<IActionSpotProviderModule>().ActionSpots.Single().Cell, grass.Spatial.OccupiedCells);
            // its animals walk in it there, on its cells (before: the bought rabbit, walking as it was moved, walked on
            // to where it was going in the old place, and its nav grid, seeded there, took none of its cells for theirs)
            _game.RunFor(10);
            Assert.All(Animals(grass), a => Assert.Contains(a.Owner.Spatial.Cell, grass.Spatial.OccupiedCells));
            _game.TapContextMenu(grass, "icon_drehen_verschieben");
            _game.ClickPark(40, 21);
            for (int i = 0; i < 3; i++)
            {
                GameStart.Tap(buttons.RotateButton.Button, buttons.Rotate);
            }
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
            Assert.Same(home, lair.Spatial.Cell);
            _game.TapContextMenu(bought.Owner, icon => icon == "icon_free_animal");
            var sellAnimal = Popup<SellAnimalFromContextMenuNotification>();
            GameStart.Tap(sellAnimal, sellAnimal.Free);
            Confirm();
            Assert.DoesNotContain(bought, Animals(grass));
            Assert.Equal(0, _game.Service<IProductManager>().GetWarehouse().GetProductCount("product_rabbit"));

            // on the server: the rabbit grown (its reward granted, its gender), the bought rabbit freed, the lions'
            // needs met and paid for; the balances, the XP and the need times as the client has them
            var times = state.Park["enclosures"].First(e => (string)e["_id"] == enclosure.Id);
            _game.RunUntil(() => ServerAnimal(young.Id)["adult_time"] == null && (bool)ServerAnimal(young.Id)["adult_reward_granted"]
                && (string)ServerAnimal(young.Id)["Gender"] == young.Data.Gender.ToString() && ServerAnimal(bought.Id) == null
                && (long)state.User["current_xp"] == level.Xp, 20);
            Assert.Equal((int)balance.GetBalance(Currency.Default), state.Balance("default"));
            Assert.Equal((int)balance.GetBalance(Currency.Premium), state.Balance("premium"));
            Assert.InRange((long)times["care_time"] - enclosure.Data.CareTime.ToLong(), -2, 2);
            Assert.InRange((long)times["food_time"] - enclosure.Data.FoodTime.ToLong(), -2, 2);
            Assert.InRange((long)times["play_time"] - enclosure.Data.PlayTime.ToLong(), -2, 2);
            // the grass enclosure's need times, given their full duration again as the rabbit was placed
            var meadow = grass.GetModule<EnclosureDataProvider>();
            var meadowTimes = state.Park["enclosures"].First(e => (string)e["_id"] == meadow.Id);
            Assert.InRange((long)meadowTimes["care_time"] - meadow.Data.CareTime.ToLong(), -2, 2);
            Assert.InRange((long)meadowTimes["food_time"] - meadow.Data.FoodTime.ToLong(), -2, 2);
            Assert.InRange((long)meadowTimes["play_time"] - meadow.Data.PlayTime.ToLong(), -2, 2);

            // after the freeing, the grown rabbit stored from its context menu: the freeing's popup asks nothing
            // of it, and it is in the warehouse on both sides
            int shown = _popups.Count;
            _game.TapContextMenu(young.Owner, icon => icon == "icon_back_to_inventory");
            _game.RunFor(1);
            Assert.DoesNotContain(_popups.Skip(shown), m => m.Sender is SellAnimalFromContextMenuNotification);
            Assert.DoesNotContain(young, Animals(grass));
            Assert.Equal(1, _game.Service<IProductManager>().GetWarehouse().GetProductCount("product_rabbit"));
            _game.RunUntil(() => ServerAnimal(young.Id) == null
                && state.User["Warehouse"].Any(p => (string)p["product_id"] == "product_rabbit" && (int)p["count"] == 1), 20);

            // the stored rabbit sold from its view in the warehouse: its popup's sell pager raised to one shows the
            // total, paid once confirmed (on both sides, the rabbit gone from the warehouse)
            uint coins = balance.GetBalance(Currency.Default);
            var warehouse = _game.Window<WarehouseWindow>(() => GameStart.Tap(MenuButtons.Instance.WarehouseButton, MenuButtons.Instance.ShowWarehouse));
            WarehouseProductViewModel rabbit = warehouse.ListConfig.GetComponentsInChildren<WarehouseProductViewModel>().Single(v => v.Data != null && v.Data.ProductId == "product_rabbit");
            GameStart.Tap(rabbit, rabbit.OnClick);
            var sell = Popup<SellAnimalNotification>();
            Assert.False(sell.SellButton.interactable);
            GameStart.Tap(sell.AmountPagerSell.IncreaseButton, sell.AmountPagerSell.Increase);
            Assert.Equal("50", sell.TotalSellPrice.PriceLabel.text);
            Assert.True(sell.SellButton.interactable);
            GameStart.Tap(sell.SellButton, sell.Sell);
            Confirm();
            _game.RunUntil(() => balance.GetBalance(Currency.Default) == coins + 50, 10);
            Assert.Equal(0, _game.Service<IProductManager>().GetWarehouse().GetProductCount("product_rabbit"));
            _game.RunUntil(() => state.Balance("default") == (int)balance.GetBalance(Currency.Default)
                && !state.User["Warehouse"].Any(p => (string)p["product_id"] == "product_rabbit" && (int)p["count"] > 0), 20);
        }

        [Fact]
        public void APairIsBredWithFodderAndAccelerated()
        {
            var state = _game.Server.State;
            var breeding = _game.Service<IBreedingManager>();
            var grass = Enclosure("enclosure_grass");
            var lair = grass.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<LairModule>().Single();

            // the breeding building shows its pin while a slot is free: it opens the slots window, where the locked
            // slot's item is tapped (the popup's "yes" unlocks it); the window then closed
            var building = _game.Park.EntityManager.GetEntities().Single(e => e.HasModule<BreedingBuildingModule>()).GetModule<PinModule>();
            Func<Pin> free = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinProvider == building && p.Config.PinType == "breeding_pin");
            _game.RunUntil(() => free() != null, 5);
            var slots = _game.Window<BreedingSlotsWindow>(() => free().OnPointerClick(Pointer()));
            var locked = breeding.BreedingSlots.Single(s => s.Locked);
            var lockedView = slots.SlotListConfig.GetComponentsInChildren<BreedingSlotViewModel>().Single(v => v.Slot == locked);
            GameStart.Tap(lockedView.LockedState, lockedView.OnClick);
            Confirm();
            Assert.False(locked.Locked);
            GameStart.Tap(slots, slots.OnCloseClicked);

            // the lair's breeding button opens the breeding window of the enclosure; a male and a female tapped in
            // its lists, the breeding started
            var window = _game.Window<BreedingWindow>(() => _game.TapContextMenu(lair, icon => icon == "icon_breeding_orange"));
            var maleView = window.MaleListConfig.GetComponentsInChildren<AnimalBreedingSelectionViewModel>().Single(v => v.Animal.Id == "5f1a00000000000000000504");
            GameStart.Tap(maleView, maleView.OnClick);
            var femaleView = window.FemaleListConfig.GetComponentsInChildren<AnimalBreedingSelectionViewModel>().Single(v => v.Animal.Id == "5f1a00000000000000000503");
            GameStart.Tap(femaleView, femaleView.OnClick);
            GameStart.Tap(window, window.StartBreeding);
            var slot = breeding.BreedingSlots.Single(s => s.CurrentBreeding != null);

            // a lion tapped at once opens its context menu, which hides the pins over the park; meanwhile the lair's
            // pin to accelerate the breeding comes due: made while hidden, it shows once the menu closes (the lion
            // tapped again)
            var lion = Animals(Enclosure("enclosure_savanna"))[0].Owner;
            bool menu = false;
            bool due = false;
            _game.Service<IMessageBus>().Subscribe<ContextMenuOpenedMessage>(m => menu = true);
            _game.Service<IMessageBus>().Subscribe<ContextMenuClosedMessage>(m => menu = false);
            _game.Service<IMessageBus>().Subscribe<ShowPinMessage>(m => due |= m.Config.PinType == "accelerate_breeding_pin");
            Func<Pin> accelerate = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinType == "accelerate_breeding_pin");
            _game.TapPark(lion);
            Assert.True(menu);
            Assert.Same(lion, UnityEngine.Object.FindObjectOfType<ContextMenuBase>().Entity);
            _game.RunUntil(() => due, 10);
            _game.RunFor(0.2);
            Assert.Null(accelerate());
            _game.TapPark(lion);
            Assert.False(menu);
            Assert.NotNull(accelerate());

            // fodder given (the slots window, from the building's pin as the second slot is free, shows the running
            // breeding: its fodder button, the popup's "yes"), then accelerated from the lair's pin
            slots = _game.Window<BreedingSlotsWindow>(() => free().OnPointerClick(Pointer()));
            Assert.Same(slot, slots.BreedingInfo.Slot);
            GameStart.Tap(slots.BreedingInfo.DefaultFodderButton, slots.BreedingInfo.UseDefaultFodder);
            Confirm();
            Assert.Equal(100, breeding.GetBreedingChance(slot.CurrentBreeding));
            GameStart.Tap(slots, slots.OnCloseClicked);
            var before = Animals(grass);
            accelerate().OnPointerClick(Pointer());
            Confirm();

            // the young rabbit is born into the enclosure
            var baby = Animals(grass).Except(before).Single();
            Assert.True(baby.Owner.GetModule<AnimalGrowthModule>().IsBaby);
            // it stands on a cell of its parents' enclosure (created there on both sides) and walks on in it
            Assert.Contains(baby.Owner.Spatial.Cell, grass.Spatial.OccupiedCells);
            Walks(baby, grass);
            Assert.Null(slot.CurrentBreeding);
            _game.RunUntil(() => ServerAnimal(baby.Id) != null && ServerAnimal(baby.Id)["adult_time"] != null, 20);
            Assert.Contains(Cell.GetCell((int)ServerAnimal(baby.Id)["cell_x"], (int)ServerAnimal(baby.Id)["cell_y"]), grass.Spatial.OccupiedCells);
            var serverSlot = state.User["breeding_slots"].First(s => (string)s["_id"] == slot.Id);
            Assert.Equal(JTokenType.Null, serverSlot["current_breeding"].Type);
            Assert.Equal(2, state.User["breeding_slots"].Count());
            // the breeding's number drawn on both sides from the player's stream, which stands at the same place
            Assert.Equal(Stream(typeof(UpRand), null), Stream(typeof(GameServer.GameState), state));

            // the parents rest now. Tapped in the breeding window (the lair's button again), the male's rest is
            // refreshed for the buy option's diamonds for each hour of it begun (the popup's "yes"), and the next tap
            // chooses him; the female's refresh costs as much, more than the diamonds left: refused, nothing offered
            // (the alert tapped away)
            var balance = _game.Service<IBalanceProvider>();
            var male = Animals(grass).Single(a => a.Id == "5f1a00000000000000000504");
            var female = Animals(grass).Single(a => a.Id == "5f1a00000000000000000503");
            Func<SwipeListConfig, AnimalDataProvider, AnimalBreedingSelectionViewModel> view = (list, animal) =>
                list.GetComponentsInChildren<AnimalBreedingSelectionViewModel>().Single(v => v.Animal == animal);
            window = _game.Window<BreedingWindow>(() => _game.TapContextMenu(lair, icon => icon == "icon_breeding_orange"));
            uint premium = balance.GetBalance(Currency.Premium);
            uint price = _game.Service<IPaymentManager>().GetBuyOption("refresh_animal_base").Amount * (uint)Math.Ceiling(male.Data.BreedingCooldown.GetRemainingSeconds() / 3600f);
            Assert.InRange(premium, price, 2 * price - 1);
            GameStart.Tap(view(window.MaleListConfig, male), view(window.MaleListConfig, male).OnClick);
            Confirm();
            Assert.Equal(premium - price, balance.GetBalance(Currency.Premium));
            Assert.True(male.Data.BreedingCooldown.GetRemainingSeconds() <= 0);
            GameStart.Tap(view(window.MaleListConfig, male), view(window.MaleListConfig, male).OnClick);
            Assert.Same(male, window.SelectedMale.Animal);
            int shown = _popups.Count;
            GameStart.Tap(view(window.FemaleListConfig, female), view(window.FemaleListConfig, female).OnClick);
            _game.RunFor(0.3);
            Assert.DoesNotContain(_popups.Skip(shown), m => m.Sender is RefreshAnimalRequest);
            _game.RunUntil(() => TapAway(null) == null, 5);
            Assert.True(female.Data.BreedingCooldown.GetRemainingSeconds() > 0);
            Assert.Equal(premium - price, balance.GetBalance(Currency.Premium));
            GameStart.Tap(window, window.OnCloseClicked);

            // the slot rests as long as the parents: tapped in the slots window (the building's pin, the other slot
            // being free), its rest is ended for the buy option's coins for each hour of it begun (the popup's "yes")
            slots = _game.Window<BreedingSlotsWindow>(() => free().OnPointerClick(Pointer()));
            uint coins = balance.GetBalance(Currency.Default);
            uint cleaning = _game.Service<IPaymentManager>().GetBuyOption("refresh_breeding_slot_base").Amount * (uint)Math.Ceiling(slot.CleaningTime.GetRemainingSeconds() / 3600f);
            Assert.True(cleaning > 0);
            BreedingSlotViewModel resting = slots.SlotListConfig.GetComponentsInChildren<BreedingSlotViewModel>().Single(v => v.Slot == slot);
            GameStart.Tap(resting, resting.OnClick);
            // the popup's text, as shown, names the coins it charges
            Text asked = Popup<StandardNotification>().TextLabel;
            Assert.True(asked.gameObject.activeInHierarchy);
            Assert.Contains("coins", asked.text);
            Confirm();
            Assert.Equal(coins - cleaning, balance.GetBalance(Currency.Default));
            Assert.True(slot.CleaningTime.GetRemainingSeconds() <= 0);
            GameStart.Tap(slots, slots.OnCloseClicked);

            // on the server: the male may breed again, the female rests, the slot is clean, the diamonds and coins
            // as the client's
            _game.RunUntil(() => (long)ServerAnimal(male.Id)["breeding_cooldown"] <= state.Clock() && state.Balance("premium") == (int)balance.GetBalance(Currency.Premium)
                && (long)serverSlot["cleaning_time"] <= state.Clock() && state.Balance("default") == (int)balance.GetBalance(Currency.Default), 20);
            Assert.True((long)ServerAnimal(female.Id)["breeding_cooldown"] > state.Clock());
        }

        [Fact]
        public void TheEnclosureWindowListsItsObjectsAndPlacesOne()
        {
            var state = _game.Server.State;
            var balance = _game.Service<IBalanceProvider>();
            var grass = Enclosure("enclosure_grass");
            var thrown = new List<string>();
            Application.LogCallback log = (message, trace, type) =>
            {
                if (type == LogType.Exception)
                {
                    thrown.Add(message);
                }
            };
            Application.logMessageReceived += log;

            // the enclosure's info button opens its window on its objects: the lair placed, the feeding, drinking
            // and toy of its type offered; then its animals page lists its animals; no exception as the pages show
            var window = _game.Window<EnclosureWindow>(() => _game.TapContextMenu(grass, icon => icon == "icon_info"));
            Func<EnclosureObjectCollectionViewModel[]> objects = () => window.PageObjects.EnclosureObjectList
                .GetComponentsInChildren<EnclosureObjectCollectionViewModel>().Where(v => v.Data != null).ToArray();
            Assert.Equal(new[] { "product_feeding_grass", "product_drinking_grass", "product_toy_grass", "product_lair_grass" }, objects().Select(v => v.Data.Product.Id.Value));
            Assert.Equal(new[] { false, false, false, true }, objects().Select(v => v.Data.Placed));
            window.transform.Find("PageTabs/PageTwoToggle").GetComponent<Toggle>().isOn = true;
            Assert.Equal(Animals(grass).Select(a => a.Id), window.PageAnimals.AnimalSwipeList.GetComponentsInChildren<AnimalProductViewModel>()
                .Where(v => v.Data != null && v.Data.AnimalData != null).Select(v => (string)v.Data.AnimalData.Id));
            window.PageOneToggle.isOn = true;
            Assert.True(window.PageObjects.gameObject.activeSelf);
            Assert.False(window.PageAnimals.gameObject.activeSelf);
            _game.RunFor(0.2);
            Application.logMessageReceived -= log;
            Assert.Empty(thrown);

            // the drinking trough's button places one, bought, in the middle of the enclosure (the window closes):
            // confirmed there, it stands in the enclosure on both sides, paid alike
            uint coins = balance.GetBalance(Currency.Default);
            var drinking = objects().Single(v => v.Data.Product.Id.Value == "product_drinking_grass");
            GameStart.Tap(drinking.NotCollectedButton, drinking.OnClick);
            _game.RunFor(0.3);
            Assert.False(window.gameObject.activeInHierarchy);
            var buttons = UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>();
            _game.RunUntil(() => buttons.ConfirmButton.Button.interactable, 5);
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
            _game.RunFor(0.3);
            var placed = grass.GetModule<EnclosureContainerModule>().GetContainedModules<EnclosureObjectDataProvider>().Single(o => o.Template.Id == "drinking_grass");
            Assert.Equal(coins - 30, balance.GetBalance(Currency.Default));
            Func<JObject> server = () => state.Park["enclosure_objects"].OfType<JObject>().FirstOrDefault(o => (string)o["_id"] == placed.Id);
            _game.RunUntil(() => server() != null && state.Balance("default") == (int)balance.GetBalance(Currency.Default), 20);
            Assert.Equal("drinking_grass", (string)server()["enclosure_object_id"]);
            Assert.Equal(grass.GetModule<EnclosureDataProvider>().Id, (string)server()["enclosure_instance_id"]);
            Assert.Equal(new[] { placed.Owner.Spatial.Cell.X, placed.Owner.Spatial.Cell.Y }, new[] { (int)server()["cell_x"], (int)server()["cell_y"] });

            // the rabbits' toy placed alike (beside the drinking trough), bought: it comes charged once. The first toy
            // makes them want to play (its trigger's ActivateNeedAction): the toy meets the need as it comes due and
            // keeps its XP, which its XP pin then grants; empty, it shows its need pin, whose popup's "yes" charges it
            // again for its charge price
            var level = _game.Service<IUserLevelProvider>().Level;
            var toy = PlaceFromWindow(grass, "product_toy_grass", "toy_grass", 44, 22);
            var play = grass.GetModules<EnclosureNeedModule>().Single(n => n.NeedType == NeedType.Play);
            _game.RunUntil(() => toy.Data.Xp > 0, 10);
            int rabbits = Animals(grass).Length;
            Assert.Equal(0, toy.Data.Charges);
            Assert.False(play.NeedActive);
            Assert.True(grass.GetModule<EnclosureDataProvider>().Data.PlayTime.GetRemainingSeconds() > 0);
            Assert.Equal(rabbits * Animals(grass)[0].GetXpByNeedType(NeedType.Play), toy.Data.Xp);
            long xp = level.Xp;
            int kept = toy.Data.Xp;
            ObjectPin(toy, "icon_level").OnPointerClick(Pointer());
            Assert.Equal(0, toy.Data.Xp);
            Assert.Equal(xp + kept, level.Xp);
            _game.RunUntil(() => TapAway(null) == null, 5);
            coins = balance.GetBalance(Currency.Default);
            ObjectPin(toy, "icon_wrench").OnPointerClick(Pointer());
            Confirm();
            Assert.Equal(coins - 20, balance.GetBalance(Currency.Default));
            Assert.Equal(1, toy.Data.Charges);

            // the feeding trough placed alike makes them hungry; its need pin opens the feeding widget for troughs,
            // whose normal food bucket dragged over the trough fills it (two charges, twice the XP, for the food's
            // base price for each charge and rabbit); filled, it feeds them at once
            var trough = PlaceFromWindow(grass, "product_feeding_grass", "feeding_grass", 44, 23);
            var food = grass.GetModules<EnclosureNeedModule>().Single(n => n.NeedType == NeedType.Food);
            _game.RunUntil(() => food.NeedActive && TapAway(null) == null, 10);
            coins = balance.GetBalance(Currency.Default);
            ObjectPin(trough, "icon_trog").OnPointerDown(Pointer());
            _game.RunFor(0.3);
            var bucket = UnityEngine.Object.FindObjectsOfType<FeedingBucket>().Single(b => b.FoodType == FoodType.Normal);
            PointerEventData finger = Pointer();
            finger.pointerDrag = bucket.gameObject;
            ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.beginDragHandler);
            GameStart.DragTo(finger, ((MeshRenderModule)trough.Owner.Renderer).PrefabInstance.transform.position);
            _game.RunFor(0.1);
            ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.endDragHandler);
            _game.RunUntil(() => _game.Service<IInputManager>().IsDefaultInputMode(), 10);
            var need = Animals(grass)[0].Template.Needs.Single(n => n.NeedType == NeedType.Food);
            Assert.Equal(coins - (uint)(need.BasePrice * 2 * rabbits), balance.GetBalance(Currency.Default));
            Assert.False(food.NeedActive);
            Assert.Equal(1, trough.Data.Charges);
            Assert.Equal(2 * rabbits * need.Xp, trough.Data.Xp);
            xp = level.Xp;
            kept = trough.Data.Xp;
            ObjectPin(trough, "icon_level").OnPointerClick(Pointer());
            Assert.Equal(xp + kept, level.Xp);

            // on the server: the toy and the trough used, their XP collected and charged, the rabbits' play and food
            // times, the coins and the XP as the client's
            var meadow = grass.GetModule<EnclosureDataProvider>();
            var times = state.Park["enclosures"].First(e => (string)e["_id"] == meadow.Id);
            Func<EnclosureObjectDataProvider, JObject> serverObject = o => state.Park["enclosure_objects"].OfType<JObject>().FirstOrDefault(e => (string)e["_id"] == o.Id);
            _game.RunUntil(() => serverObject(trough) != null && (int?)serverObject(trough)["Xp"] == 0 && (long)state.User["current_xp"] == level.Xp
                && state.Balance("default") == (int)balance.GetBalance(Currency.Default), 20);
            Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { (int)serverObject(toy)["Charges"], (int)serverObject(toy)["Xp"], (int)serverObject(trough)["Charges"], (int)serverObject(trough)["Xp"] });
            Assert.Equal(2, (int)serverObject(trough)["xp_factor"]);
            Assert.Equal("rabbit", (string)serverObject(trough)["charged_animal_id"]);
            Assert.InRange((long)times["play_time"] - meadow.Data.PlayTime.ToLong(), -2, 2);
            Assert.InRange((long)times["food_time"] - meadow.Data.FoodTime.ToLong(), -2, 2);
        }

        /// <summary>The enclosure window's objects page (its info button): the product's button places one in the
        /// enclosure, moved onto the cell (x, y) by a click there and confirmed; the object placed.</summary>
        private EnclosureObjectDataProvider PlaceFromWindow(GameEntity enclosure, string productId, string templateId, int x, int y)
        {
            var window = _game.Window<EnclosureWindow>(() => _game.TapContextMenu(enclosure, icon => icon == "icon_info"));
            var view = window.PageObjects.EnclosureObjectList.GetComponentsInChildren<EnclosureObjectCollectionViewModel>().Single(v => v.Data != null && v.Data.Product.Id.Value == productId);
            GameStart.Tap(view.NotCollectedButton, view.OnClick);
            _game.RunFor(0.3);
            _game.ClickPark(x, y);
            var buttons = UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>();
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
            _game.RunFor(0.3);
            return enclosure.GetModule<EnclosureContainerModule>().GetContainedModules<EnclosureObjectDataProvider>().Single(o => o.Template.Id == templateId);
        }

        /// <summary>The enclosure object's pin with the icon given, once it shows.</summary>
        private Pin ObjectPin(EnclosureObjectDataProvider placed, string icon)
        {
            Func<Pin> pin = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.gameObject.activeInHierarchy
                && p.Config.PinProvider == placed.Owner.GetModule<PinModule>() && p.Config.IconName == icon);
            _game.RunUntil(() => pin() != null, 10);
            return pin();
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
