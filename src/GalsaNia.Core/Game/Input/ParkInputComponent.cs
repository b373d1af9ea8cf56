using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Focus;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Core.Game.Input
{
    /// <summary>
    /// The park's own input: the component on the park's scene object that gets the pointer events. It turns them
    /// into cells and entities for the current input mode, and is itself the default input mode: a click on a scene
    /// object (an extension point ...) clicks it, a click on an entity (its object, else what stands on the cell: a
    /// path) interacts with it, a click that opens nothing closes the open context menu; holding an entity down
    /// gives it to the entity's IEntityHeldDownHandler modules.
    /// </summary>
    public class ParkInputComponent : MonoBehaviour, IInputMode, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>How long the pointer must stay down on an entity to hold it down.</summary>
        public float HeldDownSeconds = 0.6f;

        private IInputManager _inputManager;
        private IInstanceManager _instanceManager;
        private IMessageBus _bus;
        private bool _down;
        private bool _dragged;
        private bool _heldDown;
        private float _downTime;
        private Cell _downCell;
        private GameEntity _downEntity;

        public static ParkInputComponent Instance { get; private set; }

        private IInputMode Current
        {
            get
            {
                var mode = _inputManager == null ? null : _inputManager.GetCurrentInputMode();
                return mode ?? this;
            }
        }

        private void Awake()
        {
            Instance = this;
            _inputManager = ServiceLocator.Instance == null ? null : ServiceLocator.Instance.GetService<IInputManager>();
            _instanceManager = ServiceLocator.Instance == null ? null : ServiceLocator.Instance.GetService<IInstanceManager>();
            _bus = ServiceLocator.Instance == null ? null : ServiceLocator.Instance.GetService<IMessageBus>();
            var manager = _inputManager as InputManager;
            if (manager != null && manager.DefaultInputMode == null)
            {
                manager.DefaultInputMode = this;
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            var manager = _inputManager as InputManager;
            if (manager != null && manager.DefaultInputMode == this)
            {
                manager.DefaultInputMode = null;
            }
        }

        private void Update()
        {
            if (_down && !_dragged && !_heldDown && _downEntity != null && Time.time - _downTime >= HeldDownSeconds)
            {
                _heldDown = true;
                Current.OnEntityHeldDown(_downEntity);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _down = true;
            _dragged = false;
            _heldDown = false;
            _downTime = Time.time;
            _downCell = CellAt(eventData.position);
            _downEntity = EntityAt(eventData.position);
            Handled(_downCell);
            Current.SetDown(true, _downCell, _downEntity);
            CameraFocusComponent.OnParkDown(Current, _downCell, eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _dragged = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            _dragged = true;
            var cell = CellAt(eventData.position);
            if (!CameraFocusComponent.OnParkDrag(eventData) && cell != null)
            {
                Current.SetCurrentCell(cell);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            CameraFocusComponent.OnParkUp();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            CameraFocusComponent.OnParkUp();
            if (!_down)
            {
                return;
            }
            _down = false;
            var cell = CellAt(eventData.position) ?? _downCell;
            Handled(cell);
            Current.SetDown(false, cell, EntityAt(eventData.position));
            _downEntity = null;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_dragged || _heldDown)
            {
                return;
            }
            var mode = Current;
            var entity = EntityAt(eventData.position);
            if (entity != null)
            {
                mode.OnEntitySelected(entity);
            }
            var cell = CellAt(eventData.position);
            if (cell != null)
            {
                mode.OnClicked(cell);
            }
            if (mode == (IInputMode)this)
            {
                // an entity's object is clicked through its interaction module; one without opens nothing
                var clickable = ObjectAt<IClickableSceneObject>(eventData.position);
                if (clickable != null && !(clickable is GameEntityComponent))
                {
                    clickable.OnClicked();
                }
                else if (entity != null && entity.HasModule<EntityInteractionModule>())
                {
                    entity.GetModule<EntityInteractionModule>().Interact(InteractionType.Click);
                }
                else if (_bus != null)
                {
                    // a tap that opens nothing (beside the open context menu, through its overlay, which only
                    // shows) closes it
                    _bus.Publish(new HideContextMenuMessage(this));
                }
            }
        }

        #region IInputMode, the default mode

        public bool ShouldScrollAtBorder
        {
            get { return false; }
        }

        public bool IsHotZone(Cell cell)
        {
            return false;
        }

        public void Start()
        {
        }

        public void Cancel()
        {
        }

        public void Commit()
        {
        }

        public void OnClicked(Cell cell)
        {
        }

        public void SetCurrentCell(Cell cell)
        {
        }

        public void SetDown(bool down, Cell cell, GameEntity entity)
        {
        }

        public void OnEntitySelected(GameEntity entity)
        {
        }

        public void OnEntityHeldDown(GameEntity entity)
        {
            var cell = _downCell ?? (entity.Spatial == null ? null : entity.Spatial.Cell);
            foreach (var handler in entity.GetModules<IEntityHeldDownHandler>())
            {
                handler.EntityHeldDown(cell);
            }
        }

        #endregion

        private void Handled(Cell cell)
        {
            if (cell != null && _inputManager != null)
            {
                _inputManager.HandledTouchX = cell.X;
                _inputManager.HandledTouchY = cell.Y;
            }
        }

        /// <summary>The cell of the ground (height 0) under the screen point, null without a camera.</summary>
        private static Cell CellAt(Vector2 screenPosition)
        {
            Vector3? ground = GroundAt(screenPosition);
            return ground.HasValue ? ground.Value.FromWorldToCell() : null;
        }

        /// <summary>The ground point (height 0) under the screen point, null without a camera.</summary>
        public static Vector3? GroundAt(Vector2 screenPosition)
        {
            return Camera.main == null ? null : GroundAt(Camera.main.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0f)));
        }

        /// <summary>Where the ray meets the ground (height 0), null if it does not go down to it.</summary>
        public static Vector3? GroundAt(Ray ray)
        {
            if (ray.direction.y >= 0f)
            {
                return null;
            }
            Vector3 point = ray.GetPoint(-ray.origin.y / ray.direction.y);
            return new Vector3(point.x, 0f, point.z);
        }

        /// <summary>The entity whose object the ray under the screen point meets first, else the one on the cell
        /// under it (EntityOn).</summary>
        private GameEntity EntityAt(Vector2 screenPosition)
        {
            var component = ObjectAt<GameEntityComponent>(screenPosition);
            return component != null ? component.GameEntity : EntityOn(CellAt(screenPosition));
        }

        /// <summary>What stands on the cell, as the game finds it (its entity manager): a park object (the smallest,
        /// as an enclosure's object within it; an enclosure's cells its extensions added), else the ground's piece (a
        /// path, drawn into the ground's mesh, has no object). The agents walk: only their objects find them.</summary>
        private GameEntity EntityOn(Cell cell)
        {
            if (cell == null || _instanceManager == null || _instanceManager.Current == null)
            {
                return null;
            }
            var entities = _instanceManager.Current.EntityManager;
            return entities.GetLayerEntitiesAt(cell, "GameObject").OrderBy(each => each.Spatial.OccupiedCells.Count).FirstOrDefault()
                ?? entities.GetLayerEntitiesAt(cell, EntityManager.GROUND_LAYER).FirstOrDefault();
        }

        private static T ObjectAt<T>(Vector2 screenPosition) where T : class
        {
            var camera = Camera.main;
            if (camera == null)
            {
                return null;
            }
            RaycastHit hit;
            if (!Physics.Raycast(camera.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0f)), out hit)
                || hit.collider == null)
            {
                return null;
            }
            return hit.collider.gameObject.GetComponentInParent<T>();
        }
    }
}
