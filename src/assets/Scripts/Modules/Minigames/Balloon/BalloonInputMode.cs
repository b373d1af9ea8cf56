/*
 * Handles dragging a balloon onto a child. Raycasts are limited to the MiniGames layer, where
 * VisitorBalloonModule puts its children. While dragging, OnDrag flags the cursor as dragging and
 * tilts it by shifting weight between animator layers 1 and 2 according to horizontal pointer
 * motion; BalloonDragDropCursor later eases that tilt back. When a drag ends away from an
 * accepting drop handler, a separate balloon image floats upward, straightens its rotation and is
 * destroyed.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalsaNia.Core.Util;
using System.Collections;

namespace GalsaNia.Quatatia.Modules.Minigames.Balloon {
    public class BalloonInputMode : DragDropDragMode {
        public Animator Animator;
        private float _lastDelta;
        private float _newDelta;

        public BalloonInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, DragDropControle controle)
            : base(manager, messageBus, draggedObject, cursor, controle) {
            // A bitmask with only the MiniGames layer bit set, so CheckForHighlight ignores
            // colliders on other layers.
            _layerMask = 1 << LayerMask.NameToLayer("MiniGames");
        }

        public override void Start() {
            base.Start();
        }

        protected override void CleanUp() {
        }

        public override void Commit() {
            base.Commit();
        }

        public override void Cancel() {
            base.Cancel();
        }

        public override void OnEntityHeldDown(GameEntity entity) {
            base.OnEntityHeldDown(entity);
        }

        public override void OnDrag(PointerEventData eventData) {

            base.OnDrag(eventData);

            if (Animator == null)
            {
                // The animator is looked up lazily on the drag manager's cursor at the first drag
                // event.
                Animator = _manager.Cursor.GetComponent<Animator>();
            }

            // Set on every drag event; the cursor's Update clears it once motion drops below 3
            // units per frame, which starts the ease back.
            _manager.Cursor.GetComponent<BalloonDragDropCursor>().isDragging = true;
            
            float currentAnimValueLayer1 = Animator.GetLayerWeight(1);
            float currentAnimValueLayer2 = Animator.GetLayerWeight(2);

            if (eventData.delta.x < 0)
            {
                _newDelta = eventData.delta.x * -1;
            }
            else
            {
                _newDelta = eventData.delta.x;
            }


            // Weights change only when this frame's horizontal delta is not smaller than the
            // previous one. A leftward move raises layer 1 and lowers layer 2 by |dx|/75, and a
            // rightward move does the reverse. For example, dx = -15 adds 0.2 to layer 1 and takes
            // 0.2 from layer 2. The bounds of 0 and 3 are checked before the step, so one step can
            // cross them.
            if (_lastDelta <= eventData.delta.x)
            {
                if (eventData.delta.x < 0)
                {
                    if (currentAnimValueLayer1 <= 3)
                    {
                        currentAnimValueLayer1 += _newDelta / 75;
                    }
                    if (currentAnimValueLayer2 >= 0)
                    {
                        currentAnimValueLayer2 -= _newDelta / 75;
                    }
                }
                else
                {
                    if (currentAnimValueLayer1 >= 0)
                    {
                        currentAnimValueLayer1 -= _newDelta / 75;
                    }
                    if (currentAnimValueLayer2 <= 3)
                    {
                        currentAnimValueLayer2 += _newDelta / 75;
                    }
                }
            }
            
            Animator.SetLayerWeight(1, currentAnimValueLayer1);
            Animator.SetLayerWeight(2, currentAnimValueLayer2);

            _lastDelta = eventData.delta.x;
        }

        public override void OnEndDrag(PointerEventData eventData) {
            // The floating balloon is launched only when no handler under the pointer accepts the
            // drop; the base end-drag handling runs afterwards in both cases.
            if(!CheckForHighlight(eventData))
            {
                // This mode is constructed rather than being a component, so the coroutine runs
                // through the ICoroutineStarter service.
                ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(MoveUpwards());
            }
            base.OnEndDrag(eventData);
        }

        public bool CheckForHighlight(PointerEventData eventData)
        {
            // Casts from the main camera through the pointer's screen position. Returns false when
            // nothing on the MiniGames layer is hit or the found handler refuses.
            var mouseRay = Camera.main.ScreenPointToRay(eventData.position);
            RaycastHit rayHit;
            int num = _layerMask;
            if (Physics.Raycast(mouseRay, out rayHit, Mathf.Infinity, num))
            {
                var sceneDropHandler = rayHit.collider.gameObject.GetComponentUpwards<ISceneDropHandler>();
                return sceneDropHandler != null && sceneDropHandler.MayDrop(eventData);
            }
            return false;
        }

        public IEnumerator MoveUpwards()
        {
            float _timer = 0;
            float _delay = 1.5f;

            // The copy takes the drag icon's position, rotation and parent.
            var _cursorInstance = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/DragIcons/Balloon_Upwards"), _cursorIcon.transform.position, _cursorIcon.transform.rotation, _cursorIcon.transform.parent);
            float _instanceValueLayer1 = Animator.GetLayerWeight(1);
            float _instanceValueLayer2 = Animator.GetLayerWeight(2);

            // Whichever tilt layer weighs more decides whether the rotation eases down to 0 or up
            // to 360.
            bool _isRotatedLeft = (_instanceValueLayer2 > _instanceValueLayer1) ? true : false;

            float _startRotationValue = _cursorInstance.gameObject.transform.eulerAngles.z;

            while (true)
            {
                yield return new WaitForEndOfFrame();

                // The balloon rises 0.1 units per frame until its y position passes 5.
                if (_cursorInstance.gameObject.transform.position.y > 5)
                {
                    break;
                }
                _timer += Time.deltaTime;

                _cursorInstance.gameObject.transform.position = new Vector3(_cursorInstance.gameObject.transform.position.x, _cursorInstance.gameObject.transform.position.y + 0.1f, _cursorInstance.gameObject.transform.position.z);
                // Rotation is eased only while the local z angle is more than 15 degrees from
                // upright.
                if (!(_cursorInstance.gameObject.transform.localEulerAngles.z <= 15 || _cursorInstance.gameObject.transform.localEulerAngles.z >= 345))
                {
                    float _instanceRotatioNvalue;

                    if (_isRotatedLeft)
                    {
                        _instanceRotatioNvalue = (float)Tweener.CubicEaseOut(_timer, _startRotationValue, -_startRotationValue, _delay);
                        _cursorInstance.gameObject.transform.eulerAngles = new Vector3(_cursorInstance.gameObject.transform.eulerAngles.x, _cursorInstance.gameObject.transform.eulerAngles.y, _instanceRotatioNvalue);
                    }
                    else
                    {
                        _instanceRotatioNvalue = (float)Tweener.CubicEaseOut(_timer, _startRotationValue, 360 - _startRotationValue, _delay);
                        _cursorInstance.gameObject.transform.eulerAngles = new Vector3(_cursorInstance.gameObject.transform.eulerAngles.x, _cursorInstance.gameObject.transform.eulerAngles.y, _instanceRotatioNvalue);
                    }
                }
            }
            yield return true;

            // The instance is destroyed one frame after it passes the height limit.
            UnityEngine.Object.Destroy(_cursorInstance);
        }
    }
}
