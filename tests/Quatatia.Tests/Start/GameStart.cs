using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using Quatatia.Tests.Park;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Quatatia.Tests.Start
{
    /// <summary>
    /// The program's start as the README runs it, for the tests of the jobs: the game-server stand-in on the port
    /// the shipped config names, the host's scene (Bootstrap wakes), the player loop in real time until every
    /// service is up and the park is in. A test class of one area takes it as its fixture (one start for the area);
    /// the classes share the collection "Engine loop" (the engine's state is static). Then the loading screen offers
    /// its start button and the player taps it (StartGame): the loading screen hides, and the popups it held show.
    /// </summary>
    public class GameStart : IDisposable
    {
        // the game constants are taken once for all (static), as the commands' services are: the start's own
        private static readonly FieldInfo Constants = typeof(Const).GetField("_gameConstants", BindingFlags.NonPublic | BindingFlags.Static);

        // the services the game's static classes take from the locator once and keep (Loca's localization, Task's
        // message bus ...): a new process starts without them, so a start takes its own, not the last start's
        private static readonly FieldInfo[] Kept =
        {
            typeof(Loca).GetField("_loca", BindingFlags.NonPublic | BindingFlags.Static),
            typeof(GalsaNia.Quatatia.Modules.Sound.Sounds).GetField("_soundManager", BindingFlags.NonPublic | BindingFlags.Static),
            typeof(ScrollingTextBehavior).GetField("_localization", BindingFlags.NonPublic | BindingFlags.Static),
            typeof(UnlockableExtension).GetField("_manager", BindingFlags.NonPublic | BindingFlags.Static),
            typeof(GalsaNia.Quatatia.Modules.Tasks.Task).GetField("_messageBus", BindingFlags.NonPublic | BindingFlags.Static),
        };

        /// <summary>
        /// The constants as they were before this start, restored in Dispose.
        /// </summary>
        private readonly object _constants = Constants.GetValue(null);
        private bool _initialized;

        public GameStart() : this(true)
        {
        }

        /// <summary>The start; the player taps the loading screen's start button if tapStart.</summary>
        protected GameStart(bool tapStart)
        {
            // Order matters: the loop, command services, constants and kept statics are cleared
            // before the scene loads, so the scene's start fills them anew.
            PlayerLoop.Reset();
            CommandServices.Keep();
            Constants.SetValue(null, null);
            foreach (FieldInfo kept in Kept)
            {
                kept.SetValue(null, null);
            }
            // The server's state is read from the "data" folder beside the test binaries.
            Server = new GameServer.Server(GameServer.GameState.Load(Path.Combine(AppContext.BaseDirectory, "data")));
            Server.Start(GameServer.Program.DefaultPort);
            // LoadScene gives false when the scene does not load.
            Assert.True(Program.LoadScene());
            // Subscribed only after the scene loads, because the locator and its bus exist only
            // from then on.
            ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<AllInitializedMessage>(m => _initialized = true);
            ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<LoadingScreenHiddenMessage>(m => LoadingScreenHidden = true);
            // The assignment inside the condition keeps Main as Park the moment it exists.
            RunUntil(() => _initialized && (Park = Service<IInstanceManager>().Main) != null);
            LoadingScreen = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
            // The active skip button is the loading screen's offer to start.
            RunUntil(() => LoadingScreen.SkipButton.activeSelf);
            if (tapStart)
            {
                TapStart();
            }
        }

        /// <summary>The scene's loading screen.</summary>
        public LoadingScreen LoadingScreen { get; private set; }

        /// <summary>The loading screen has hidden (LoadingScreenHiddenMessage).</summary>
        public bool LoadingScreenHidden { get; private set; }

        public GameServer.Server Server { get; private set; }

        /// <summary>The player's own park.</summary>
        public Instance Park { get; private set; }

        public T Service<T>()
        {
            return ServiceLocator.Instance.GetService<T>();
        }

        /// <summary>The player taps the loading screen's start button; runs until the loading screen has hidden.</summary>
        public void TapStart()
        {
            LoadingScreen.StartGame();
            RunUntil(() => LoadingScreenHidden);
        }

        /// <summary>Runs frames in real time, as the host does, until the condition holds (at most the seconds given).</summary>
        public void RunUntil(Func<bool> condition, double seconds = 30)
        {
            Program.RunRealTime(elapsed =>
            {
                // The condition is checked before the timeout, so a condition met on the last
                // frame still passes.
                if (condition())
                {
                    return true;
                }
                // The failing assert throws and ends the run. Returning true stops it.
                Assert.True(elapsed < seconds, "timed out");
                return false;
            });
        }

        /// <summary>Runs until a popup of type T shows, the player tapping away the others before it (the start's
        /// rewards and the like).</summary>
        public T PopupShown<T>(double seconds = 30) where T : class, INotification
        {
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            RunUntil(() =>
            {
                INotification active = popups.GetActiveNotification();
                // Closing any other popup lets the next one show on a later frame, until a T is
                // active.
                if (active != null && !(active is T))
                {
                    active.Close();
                }
                return active is T;
            }, seconds);
            // Read again after the loop, when the active notification is a T.
            return (T)popups.GetActiveNotification();
        }

        /// <summary>The window the tap (open) opens, once it shows.</summary>
        public T Window<T>(Action open) where T : Component
        {
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            open();
            // At most 5 s for the window to be active in the hierarchy.
            RunUntil(() => navigator.GetComponentInChildren<T>() != null && navigator.GetComponentInChildren<T>().gameObject.activeInHierarchy, 5);
            return navigator.GetComponentInChildren<T>();
        }

        /// <summary>The text of the key the player reads; the key has a text in the localization table (a key it
        /// lacks reads as itself).</summary>
        public static string Shown(string key)
        {
            string text = Loca.Get(key);
            // Loca gives back the key for a missing text, so equality means the key is missing.
            Assert.NotEqual(key, text);
            return text;
        }

        /// <summary>The player's tap on a button that no view wires: the handler of its script that its prefab's call
        /// reaches, called only while the button (the object its prefab's button is on) is shown and interactable.</summary>
        public static void Tap(Component button, Action handler)
        {
            UnityEngine.UI.Selectable selectable = button.GetComponent<UnityEngine.UI.Selectable>();
            Assert.True(button.gameObject.activeInHierarchy, button.name + " is not shown");
            // A button with no Selectable counts as interactable.
            Assert.True(selectable == null || selectable.IsInteractable(), button.name + " is not interactable");
            handler();
        }

        /// <summary>The player's tap on a context menu button: on the one of its buttons that shows (orange, blue or
        /// progress, by its config), while shown and interactable (its config enabled).</summary>
        public static void Tap(ContextMenuButton button)
        {
            // Exactly one of the three must be active; Single throws otherwise.
            Tap(new[] { button.OrangeButton, button.BlueButton, button.ProgressButton }.Single(b => b.gameObject.activeSelf), button.Clicked);
        }

        /// <summary>The finger moved to where the world position is seen on the screen (it must be seen there): its
        /// position and move, and the object it is over as the event system's physics raycaster finds it (the
        /// nearest collider on the camera's ray through that point; none, null).</summary>
        public static void MoveFinger(PointerEventData finger, Vector3 world)
        {
            MoveFinger(finger, WorldGUIUtils.WorldToScreenPoint(world));
        }

        /// <summary>The finger moved to the screen position (it must be on the screen), as MoveFinger to a world
        /// position.</summary>
        public static void MoveFinger(PointerEventData finger, Vector2 position)
        {
            // The bounds are inclusive, from 0 up to the screen's width and height.
            Assert.InRange(position.x, 0, Screen.width);
            Assert.InRange(position.y, 0, Screen.height);
            // Delta is measured from the finger's last position.
            finger.delta = position - finger.position;
            finger.position = position;
            RaycastHit hit;
            // The nearest collider on the ray, or null when the ray hits nothing.
            finger.pointerEnter = Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit) ? hit.collider.gameObject : null;
        }

        /// <summary>A drag's finger moved (MoveFinger), and the move handed to the object the drag is on (pointerDrag)
        /// as the event system hands it (to an active object; an exception its handler throws is logged).</summary>
        public static void DragTo(PointerEventData finger, Vector3 world)
        {
            MoveFinger(finger, world);
            ExecuteEvents.Execute<IDragHandler>(finger.pointerDrag, finger, (handler, data) => handler.OnDrag((PointerEventData)data));
        }

        /// <summary>The player's tap on the object in the park (its context menu opens), then on its context menu's
        /// button whose icon is the one given.</summary>
        public void TapContextMenu(GameEntity entity, string icon)
        {
            TapContextMenu(entity, i => i == icon);
        }

        /// <summary>The player's tap on the object in the park (TapPark), then on the first button of its context menu
        /// whose icon the condition takes. The menu opens for the object, at it (where it stood at the tap: an animal walks
        /// on), and the view's centre moves there.</summary>
        public void TapContextMenu(GameEntity entity, Func<string, bool> icon)
        {
            ContextMenuBase menu = ContextMenuAt(entity, TapPark(entity));
            // First throws when no button's icon matches.
            Tap(menu.GetComponentsInChildren<ContextMenuButton>().First(b => icon(b.Config.Icon)));
            RunFor(0.3);
        }

        /// <summary>The object's context menu, once it shows at one of the cells given and the view's centre has moved
        /// there.</summary>
        public ContextMenuBase ContextMenuAt(GameEntity entity, ICollection<Cell> cells)
        {
            Func<ContextMenuBase> menu = () => UnityEngine.Object.FindObjectsOfType<ContextMenuBase>().SingleOrDefault(m => m.Entity == entity);
            // GroundAt's .Value throws when the view's centre ray finds no ground.
            RunUntil(() => menu() != null && cells.Contains(menu().WorldPosition.FromWorldToCell())
                && cells.Contains(GalsaNia.Core.Game.Input.ParkInputComponent.GroundAt(Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f))).Value.FromWorldToCell()), 5);
            return menu();
        }

        /// <summary>The player's tap on the object in the park (brought into view): the finger where it shows, a point
        /// of its model (its collider) that the camera sees (another object may stand before it: a walking one, packed
        /// with others in its enclosure, is tapped once it comes out, within 10 s), where the park's
        /// input finds the object under it (ClickPark); a path (drawn into the ground) on its middle cell. Gives the
        /// cells that the object stood on at the tap and after it.</summary>
        public HashSet<Cell> TapPark(GameEntity entity)
        {
            GameObject model = ((MeshRenderModule)entity.Renderer).PrefabInstance;
            // A ground-layer object without a model has no collider to aim at, so the click goes
            // to its middle cell.
            if (model == null && entity.Renderer.Layer == EntityManager.GROUND_LAYER)
            {
                ClickPark(entity.Spatial.CenterCell.X, entity.Spatial.CenterCell.Y);
                return new HashSet<Cell>(entity.Spatial.OccupiedCells);
            }
            Collider body = model.GetComponentInChildren<Collider>();
            Assert.True(body != null, entity.Renderer.SpriteName + " shows nothing to tap");
            // 20 attempts, 0.5 s apart, give the 10 s during which an object may be hidden by
            // others.
            for (int attempt = 0; attempt < 20; attempt++, RunFor(0.5))
            {
                Show(body.bounds.center);
                for (int i = 0; i < 64; i++)
                {
                    // 64 points on a 4×4×4 grid of the bounds, each at a cell's centre, at
                    // fractions 0.125, 0.375, 0.625, 0.875. For example, i = 22 gives (0.625,
                    // 0.375, 0.375).
                    Vector3 point = body.bounds.min + Vector3.Scale(body.bounds.size, new Vector3(i % 4, i / 4 % 4, i / 16) * 0.25f + Vector3.one * 0.125f);
                    RaycastHit hit;
                    // The hit must be on the model or one of its children. An object in front
                    // makes that point fail.
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(WorldGUIUtils.WorldToScreenPoint(point)), out hit) && hit.collider.transform.IsChildOf(model.transform))
                    {
                        Func<IEnumerable<Cell>> cells = () => entity.Spatial.OccupiedCells.Concat(new[] { entity.Spatial.Cell });
                        // The cells are collected before and after the click, since a walking
                        // animal moves during the click's 0.3 s.
                        HashSet<Cell> tapped = new HashSet<Cell>(cells());
                        ClickPark(point);
                        tapped.UnionWith(cells());
                        return tapped;
                    }
                }
            }
            Assert.Fail(entity.Renderer.SpriteName + " does not show");
            return null;
        }

        /// <summary>The player's click on the park's cell (x, y), its middle (ClickPark).</summary>
        public void ClickPark(int x, int y)
        {
            // Adding 0.5 aims at the cell's middle. The grid's y is the world's z.
            ClickPark(new Vector3(x + 0.5f, 0f, y + 0.5f));
        }

        /// <summary>The player's click where the world position is seen, brought into view first (Show): the finger
        /// down and up there, handed on to the park's input (ParkInputComponent, which finds the cell and the object
        /// under the finger) as the event system hands it on.</summary>
        public void ClickPark(Vector3 world)
        {
            // Show comes first, because MoveFinger asserts that the point is on the screen.
            Show(world);
            PointerEventData finger = new PointerEventData(EventSystem.current);
            MoveFinger(finger, world);
            // Down, up, then click, in the order the event system sends them.
            ToPark<IPointerDownHandler>(finger, (park, f) => park.OnPointerDown(f));
            ToPark<IPointerUpHandler>(finger, (park, f) => park.OnPointerUp(f));
            ToPark<IPointerClickHandler>(finger, (park, f) => park.OnPointerClick(f));
            RunFor(0.3);
        }

        /// <summary>The finger's event handed on to the park's input (ParkInputComponent's object) by the event system.</summary>
        private static void ToPark<T>(PointerEventData finger, Action<T, PointerEventData> handler) where T : IEventSystemHandler
        {
            ExecuteEvents.Execute<T>(GalsaNia.Core.Game.Input.ParkInputComponent.Instance.gameObject, finger, (park, data) => handler(park, (PointerEventData)data));
        }

        /// <summary>The player's drag on the park (ParkInputComponent), as the event system hands it on: the finger down
        /// where the world position from is seen, moved in steps to where the world position to is seen at the start,
        /// and up. What it drags (the camera, or the running input mode's object) is the game's part.</summary>
        public void DragPark(Vector3 from, Vector3 to)
        {
            PointerEventData finger = new PointerEventData(EventSystem.current);
            MoveFinger(finger, from);
            Vector2 start = finger.position;
            // The end is fixed at the start. The camera moves during the drag, so the target is
            // where it was seen before the drag.
            Vector2 end = WorldGUIUtils.WorldToScreenPoint(to);
            ToPark<IPointerDownHandler>(finger, (park, f) => park.OnPointerDown(f));
            ToPark<IBeginDragHandler>(finger, (park, f) => park.OnBeginDrag(f));
            // Ten steps, 0.03 s apart.
            for (int step = 1; step <= 10; step++)
            {
                MoveFinger(finger, Vector2.Lerp(start, end, step / 10f));
                ToPark<IDragHandler>(finger, (park, f) => park.OnDrag(f));
                RunFor(0.03);
            }
            ToPark<IPointerUpHandler>(finger, (park, f) => park.OnPointerUp(f));
            ToPark<IEndDragHandler>(finger, (park, f) => park.OnEndDrag(f));
            RunFor(0.3);
        }

        /// <summary>The player brings the world position into view, where the game's focus may have moved the camera
        /// away from it: drags the park (DragPark, at most 10 units at a time from the view's centre) until it is seen
        /// within the screen's middle part (a sixth of its size off each border).</summary>
        public void Show(Vector3 world)
        {
            for (int drag = 0; ; drag++)
            {
                Vector2 seen = WorldGUIUtils.WorldToScreenPoint(world);
                // The middle two thirds of the screen: at a width of 1200, x must lie between 200
                // and 1000.
                if (seen.x > Screen.width / 6f && seen.x < Screen.width * 5 / 6f && seen.y > Screen.height / 6f && seen.y < Screen.height * 5 / 6f)
                {
                    return;
                }
                // At most 20 drags.
                Assert.True(drag < 20, world + " not brought into view");
                Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
                // The centre ray's point on the plane y = 0: with origin.y 10 and direction.y
                // -0.5, t is 20.
                Vector3 centre = ray.GetPoint(-ray.origin.y / ray.direction.y);
                Vector3 step = new Vector3(world.x - centre.x, 0f, world.z - centre.z);
                // Each drag is clamped to 10 units.
                step = step.magnitude > 10f ? step.normalized * 10f : step;
                // Dragging from centre + step to centre brings the view one step toward the world
                // position.
                DragPark(centre + step, centre);
            }
        }

        /// <summary>Runs frames in real time for the seconds given.</summary>
        public void RunFor(double seconds)
        {
            Program.RunRealTime(elapsed => elapsed >= seconds);
        }

        public void Dispose()
        {
            // The loop and server stop before the locator is cleared. The command services and the
            // constants are given back last.
            PlayerLoop.Reset();
            Server.Stop();
            ServiceLocator.Instance = null;
            CommandServices.GiveBack();
            Constants.SetValue(null, _constants);
        }
    }
}
