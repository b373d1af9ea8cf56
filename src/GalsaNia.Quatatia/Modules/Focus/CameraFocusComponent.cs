using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Quatatia.Modules.Focus
{
    /// <summary>
    /// The component on the camera rig (CameraComponent's parent) that moves it over the park: on a FocusMessage the
    /// rig moves (tweened or at once) so that the cell is at the view's centre, then the message's OnFocused is
    /// called; the player's drag on the park moves it with the finger (the ground point under the finger stays under
    /// it) in the default mode or when the drag starts off the running mode's hot zone; while the mode's own drag is
    /// near the screen's border and the mode asks for it (ShouldScrollAtBorder), it scrolls that way each frame. After
    /// a focus with LockInputAfterwards the drag keeps the view's centre within the focused bounds (without bounds it
    /// does not move) until an UnfocusMessage (or the next focus, which sets its own).
    /// </summary>
    public class CameraFocusComponent : MonoBehaviour
    {
        /// <summary>Seconds a tweened focus takes.</summary>
        public float FocusSeconds = 0.5f;

        /// <summary>The screen's border where a mode's drag scrolls, as a share of the screen's height.</summary>
        public float Border = 0.06f;

        /// <summary>Ground units a second the camera scrolls at the border.</summary>
        public float ScrollSpeed = 15f;

        /// <summary>
        /// Static so that the park's static input handlers reach the live component.
        /// </summary>
        private static CameraFocusComponent _instance;

        private IInputManager _inputManager;
        private bool _locked;
        private Rectangle2D _lockedBounds;
        private bool _cameraDrag;
        private Vector2 _fingerPosition;
        private bool _modeDrag;
        private bool _focusing;
        private IMessageBus _bus;
        private MessageSubscriptionToken _focusToken;
        private MessageSubscriptionToken _unfocusToken;

        private void Awake()
        {
            // A later instance replaces an earlier one here.
            _instance = this;
            _inputManager = ServiceLocator.Instance.GetService<IInputManager>();
            IMessageBus bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _bus = bus;
            _focusToken = bus.Subscribe<FocusMessage>(OnFocus);
            _unfocusToken = bus.Subscribe<UnfocusMessage>(OnUnfocus);
        }

        private void OnUnfocus(UnfocusMessage message)
        {
            _locked = false;
        }

        private void OnDestroy()
        {
            if (_bus != null)
            {
                _bus.Unsubscribe(_focusToken);
                _bus.Unsubscribe(_unfocusToken);
                // Cleared so that a second OnDestroy unsubscribes nothing.
                _bus = null;
            }
            if (_instance == this)
            {
                // Only cleared if no newer instance has taken over.
                _instance = null;
            }
        }

        /// <summary>The pointer down on the park (ParkInputComponent) over the cell: a drag from here moves the camera
        /// in the default mode, or when the running mode's hot zone is not there.</summary>
        public static void OnParkDown(IInputMode mode, Cell cell, PointerEventData finger)
        {
            if (_instance == null)
            {
                return;
            }
            // No cell means no camera drag. In the default mode a drag on a cell always moves the
            // camera.
            _instance._cameraDrag = cell != null && (mode == (IInputMode)ParkInputComponent.Instance || !mode.IsHotZone(cell));
            _instance._fingerPosition = finger.position;
            if (_instance._cameraDrag)
            {
                // A camera drag cancels a focus tween so that the two do not fight over the rig.
                _instance.StopFocusing();
            }
        }

        /// <summary>A drag on the park (ParkInputComponent): true if it moved the camera, else it is the mode's (whose
        /// finger the border scroll follows).</summary>
        public static bool OnParkDrag(PointerEventData finger)
        {
            if (_instance == null)
            {
                return false;
            }
            if (_instance._cameraDrag)
            {
                Vector3? from = ParkInputComponent.GroundAt(_instance._fingerPosition);
                Vector3? to = ParkInputComponent.GroundAt(finger.position);
                if (from.HasValue && to.HasValue)
                {
                    // Example: the ground under the finger goes from x 10 to x 12, so the rig
                    // moves by −2 and x 10 is back under the finger.
                    _instance.Move(from.Value - to.Value);
                }
            }
            // A drag that did not move the camera is the mode's, which the border scroll follows.
            _instance._modeDrag = !_instance._cameraDrag;
            // Stored after the move so the next drag is measured from here.
            _instance._fingerPosition = finger.position;
            return _instance._cameraDrag;
        }

        /// <summary>The pointer up or the drag's end on the park.</summary>
        public static void OnParkUp()
        {
            if (_instance != null)
            {
                _instance._cameraDrag = false;
                _instance._modeDrag = false;
            }
        }

        private void Update()
        {
            IInputMode mode = _inputManager.GetCurrentInputMode();
            if (!_modeDrag || mode == null || !mode.ShouldScrollAtBorder || Camera.main == null)
            {
                return;
            }
            // Example: a 1080-pixel-high screen at 0.06 gives 64.8 pixels. The height sets the
            // border width on all four sides.
            float border = Border * Screen.height;
            // −1, 0 or 1 per axis: toward the nearer edge, or none.
            float x = _fingerPosition.x < border ? -1f : _fingerPosition.x > Screen.width - border ? 1f : 0f;
            float y = _fingerPosition.y < border ? -1f : _fingerPosition.y > Screen.height - border ? 1f : 0f;
            if (x == 0f && y == 0f)
            {
                return;
            }
            Transform view = Camera.main.transform;
            // The camera's axes are flattened onto the ground so the scroll speed does not depend
            // on the camera's tilt.
            Vector3 right = new Vector3(view.right.x, 0f, view.right.z).normalized;
            Vector3 forward = new Vector3(view.forward.x, 0f, view.forward.z).normalized;
            // Normalised so a diagonal scroll is no faster than a straight one.
            Move((right * x + forward * y).normalized * ScrollSpeed * Time.deltaTime);
            // the finger stays on the screen: the ground under it moves on
            Vector3? ground = ParkInputComponent.GroundAt(_fingerPosition);
            if (ground.HasValue)
            {
                // The ground under the finger changed, so the mode gets the new cell.
                mode.SetCurrentCell(ground.Value.FromWorldToCell());
            }
        }

        private void OnFocus(FocusMessage message)
        {
            // The lock and bounds are set even for an instant focus and apply to later drags. The
            // focus move itself is not clamped.
            _locked = message.LockInputAfterwards;
            _lockedBounds = message.FocusedBounds;
            Vector3? centre = ViewCentre();
            StopFocusing();
            // With no camera, or no ground at the view's centre, the callback runs at once without
            // moving.
            if (centre == null)
            {
                Focused(message);
                return;
            }
            // Example: cell (4,7) with the centre at (2,3) moves the rig by (2.5, 4.5), putting
            // the cell's middle at the centre.
            Vector3 target = transform.position + new Vector3(message.Cell.X + 0.5f - centre.Value.x, 0f, message.Cell.Y + 0.5f - centre.Value.z);
            if (message.Tween)
            {
                _focusing = true;
                LeanTween.move(gameObject, target, FocusSeconds).setEase(LeanTweenType.easeOutCubic).setOnComplete(() => Focused(message));
            }
            else
            {
                transform.position = target;
                Focused(message);
            }
        }

        /// <summary>Stops a focus's tween (not the rig's turn, CameraComponent's own tween).</summary>
        private void StopFocusing()
        {
            if (_focusing)
            {
                LeanTween.cancel(gameObject);
                _focusing = false;
            }
        }

        private void Focused(FocusMessage message)
        {
            // Cleared before the callback, so a focus started from it keeps its own flag.
            _focusing = false;
            if (message.OnFocused != null)
            {
                message.OnFocused(message.Cell);
            }
        }

        /// <summary>Moves the rig over the ground; while locked, only as far as the view's centre stays within the
        /// focused bounds (not at all without bounds).</summary>
        private void Move(Vector3 move)
        {
            if (_locked)
            {
                Vector3? centre = ViewCentre();
                if (_lockedBounds == null || centre == null)
                {
                    return;
                }
                Vector3 moved = centre.Value + move;
                // Example: bounds x 0–10, centre x 9, move +3 makes 12, which is clamped to 10, so
                // the move becomes +1.
                move = new Vector3(Mathf.Clamp(moved.x, _lockedBounds.X, _lockedBounds.X2), 0f, Mathf.Clamp(moved.z, _lockedBounds.Y, _lockedBounds.Y2)) - centre.Value;
            }
            // The height component is dropped so the rig never changes height.
            transform.position += new Vector3(move.x, 0f, move.z);
        }

        private static Vector3? ViewCentre()
        {
            // The ground point under the middle of the viewport.
            return Camera.main == null ? null : ParkInputComponent.GroundAt(Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f)));
        }
    }
}
