/*
 * Routes one entity's interaction events (click, collide, drop, drag-over, hold) to whichever of
 * its own modules implement the matching handler interfaces, and reports whether any of them
 * responded. Interact picks a private handler by the interaction type, and each handler asks the
 * owner entity for its modules at call time. Clicks also publish bus messages for the click itself
 * and for opening or hiding a context menu. The context-menu visibility handlers are notified
 * before the menu opens, after it opens, and again from the menu's close callback.
 */
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalsaNia.Quatatia.Modules.Interaction
{
    public class EntityInteractionModule : IGameEntityModule
    {
        private IMessageBus _messageBus;
        private IInstanceManager _instanceManager;
        private IUnlockManager _unlockManager;

        public EntityInteractionModule(GameEntity owner, IMessageBus messageBus, IInstanceManager instanceManager,
            IUnlockManager unlockManager) {
            Owner = owner;
            _messageBus = messageBus;
            _instanceManager = instanceManager;
            _unlockManager = unlockManager;
        }

        public GameEntity Owner { get; set; }

        /// <summary>
        /// Any stops at the first drop handler that accepts the item currently being dragged, so
        /// with no drop handlers the result is false.
        /// </summary>
        public bool MayDrop() {
            return Owner.GetModules<IEntityDropHandler>().Any((e) => {
                return e.MayDrop(DragDropManager.ItemBeingDragged);
            });
        }

        /// <summary>
        /// Collide goes through the click path with isRealClick false, so it can still open a
        /// context menu but never publishes GameEntityClickedMessage; unknown types return false.
        /// </summary>
        public bool Interact(InteractionType interactionType) {
            switch (interactionType) {
                case InteractionType.Collide:
                    return HandleClick(false);
                case InteractionType.Click:
                    return HandleClick();
                case InteractionType.Drop:
                    // With nothing being dragged, a Drop breaks out of the switch and returns
                    // false without asking any handler.
                    if (DragDropManager.ItemBeingDragged != null) {
                        return HandleDrop(DragDropManager.ItemBeingDragged);
                    }
                    break;
                case InteractionType.DragOver:
                    return HandleDragOver(DragDropManager.ItemBeingDragged);
                case InteractionType.HeldDown:
                    return HandleHeldDown();
            }
            return false;
        }

        private bool HandleClick(bool isRealClick = true) {
            // FirstOrDefault calls EntityClicked on each click module in order and stops at the
            // first one returning true, so modules after that one are not told about the click.
            IEntityClickedModule handled =
                Owner.GetModules<IEntityClickedModule>().ToList().FirstOrDefault((e) => {
                    return e.EntityClicked(_instanceManager.Current.IsOwn);
                });

            // Only real clicks are announced on the bus; collisions reuse the rest of this method
            // silently.
            if (isRealClick) {
                _messageBus.Publish(new GameEntityClickedMessage(this, Owner));
            }

            IContextMenuProvider contextMenu = null;
            // Context menus are only considered on the player's own instance and once the
            // ContextMenus feature is unlocked; otherwise neither a show nor a hide message is
            // published.
            if (Owner != null && _instanceManager.Current.IsOwn && _unlockManager.IsFeatureUnlocked(UnlockableFeature.ContextMenus)) {
                // The first provider whose AvoidContextMenuWhenHandled is false is chosen; the
                // handled result above does not enter this choice.
                contextMenu = Owner.GetModules<IContextMenuProvider>().FirstOrDefault(e => !e.AvoidContextMenuWhenHandled);
                if (contextMenu != null) {
                    // Pre-open notifications run before the show message is published, and the
                    // opened notifications run after it, so handlers see both sides of the
                    // publish.
                    foreach (IContextMenuVisibilityHandler visibilityHandler in Owner.GetModules<IContextMenuVisibilityHandler>()) {
                        visibilityHandler.OnContextMenuPreOpen();
                    }
                    _messageBus.Publish(new ShowContextMenuMessage(this, contextMenu.ContextMenu, Owner, new ContextMenuBaseConfig() {
                        OnClosed = OnContextMenuClosed
                    }));
                    foreach (IContextMenuVisibilityHandler visibilityHandler in Owner.GetModules<IContextMenuVisibilityHandler>()) {
                        visibilityHandler.OnContextMenuOpened();
                    }
                } else {
                    // Without a suitable provider, any open menu is hidden instead.
                    _messageBus.Publish(new HideContextMenuMessage(this));
                }
            }

            // True when a click module accepted the click or a menu was shown, e.g. no module
            // handles it but a provider exists gives true.
            return handled != null || contextMenu != null;
        }

        /// <summary>
        /// Passed as the menu's OnClosed callback, so the close notification reaches the same
        /// visibility handlers that got the open notifications.
        /// </summary>
        private void OnContextMenuClosed() {
            if (Owner != null) {
                foreach (IContextMenuVisibilityHandler visibilityHandler in Owner.GetModules<IContextMenuVisibilityHandler>()) {
                    visibilityHandler.OnContextMenuClosed();
                }
            }
        }

        /// <summary>
        /// All accepting handlers receive the drop, not just the first; MayDrop is evaluated again
        /// per handler inside the loop.
        /// </summary>
        private bool HandleDrop(object itemBeingDragged) {
            if (Owner.GetModules<IEntityDropHandler>().Any((e) => {
                return e.MayDrop(itemBeingDragged);
            })) {
                foreach (IEntityDropHandler handler in Owner.GetModules<IEntityDropHandler>()) {
                    if (handler.MayDrop(itemBeingDragged)) {
                        handler.HandleDrop(itemBeingDragged);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every drag-over handler is called, even when the item is null, and the result is true as
        /// soon as at least one exists.
        /// </summary>
        private bool HandleDragOver(object itemBeingDragged) {
            bool handled = false;
            foreach (IEntityDragOverHandler handler in Owner.GetModules<IEntityDragOverHandler>().ToList()) {
                handler.HandleDragOver(itemBeingDragged);
                handled = true;
            }
            return handled;
        }

        private bool HandleHeldDown() {
            bool handled = false;
            
            Ray ray = Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
            // Distance along the mouse ray to the plane y = 0, e.g. a camera at height 10 with
            // direction.y -0.5 gives 20, so the point hit lies on the ground plane.
            float rayDistance = -ray.origin.y / ray.direction.y;
            Vector3 worldPosition = ray.GetPoint(rayDistance);
            Cell cell = worldPosition.FromWorldToCell();
            
            // Every held-down handler receives the same ground cell under the pointer; the result
            // is true if any handler exists.
            foreach (IEntityHeldDownHandler handler in Owner.GetModules<IEntityHeldDownHandler>().ToList()) {
                handler.EntityHeldDown(cell);
                handled = true;
            }
            return handled;
        }
    }
}
