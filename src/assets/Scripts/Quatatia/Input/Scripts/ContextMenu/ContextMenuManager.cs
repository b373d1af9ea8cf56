/*
 * Opens and closes a single context menu in reaction to message-bus requests. Show loads a prefab
 * from Resources named after the requested menu type, wires the manager, entity and config into
 * it, runs Init, publishes an opened message and a focus message on the menu's cell, and may turn
 * on the overlay. Hide raises ClosedEvent, which publishes a closed message and calls the config's
 * OnClosed callback, then destroys the menu. Only one menu exists at a time, held in _currentMenu.
 */
using System;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using UnityEngine.UI;
using GalsaNia.Core.Messages;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Sound;

namespace GalsaNia.Quatatia.Input.Scripts
{
    public class ContextMenuManager : MonoBehaviour
    {
		public RectTransform RootTransform;
		public Image Overlay;
		public Camera ContextMenuCamera;
		public Camera OverlayCamera;

		private GameEntity _entity;
		private IMessageBus _bus;
		private ContextMenuBase _currentMenu;

		private ISoundManager _soundManager;

		public event ContextMenuClosed ClosedEvent;
		
		private void Awake () 
		{
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_soundManager = ServiceLocator.Instance.GetService<ISoundManager>();

			_bus.Subscribe<ShowContextMenuMessage>(OnShowContextMenu);
			_bus.Subscribe<HideContextMenuMessage>(OnHideContextMenu);
			_bus.Subscribe<RefreshContextMenuMessage>(OnRefreshContextMenu);
			_bus.Subscribe<Navigate>(OnNavigate);
			_bus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApp);
            _bus.Subscribe<SetContextMenuVisibilityMessage>(OnSetContextMenuVisiblity);

			// Raising ClosedEvent therefore always publishes ContextMenuClosedMessage as well as
			// calling any per-menu OnClosed callback.
			ClosedEvent += OnMenuClosed;

			ContextMenuCamera.AdjustFoV();
		}

		private void OnRefreshContextMenu(RefreshContextMenuMessage msg)
		{
			if(_currentMenu != null)
			{
				_currentMenu.Init();
			}
			
		}

		private void OnSetContextMenuVisiblity(SetContextMenuVisibilityMessage msg)
		{
            SetContextMenuVisibility(msg.Visible, msg.ContextMenu);
		}

		private void OnShowContextMenu(ShowContextMenuMessage msg)
		{
			Show(msg.Entity, msg.ContextMenu, msg.Config);
		}

		private void OnHideContextMenu(HideContextMenuMessage msg)
		{
			Hide(msg.ContextMenu , true);
		}

		public void Show(GameEntity entity, Type contextMenu, IContextMenuConfig config = null)
		{
			// A show request while a menu is open only closes that menu and returns; a second
			// request is needed to open the new one.
			if(_currentMenu != null)
			{
				Hide(null, false);
				return;
			}

			_entity = entity;
			// A missing prefab at this path leaves no menu open and publishes nothing.
			string prefabPath = "Prefabs/UI/ContextMenus/" + contextMenu.Name;
			GameObject prefab = Resources.Load<GameObject>(prefabPath);
			if(prefab != null)
			{
				GameObject go = Instantiate(prefab, RootTransform, false);
				_currentMenu = go.GetComponent<ContextMenuBase>();
				_currentMenu.RootCanvasRectTransform = RootTransform;
				_currentMenu.Entity = _entity;
				_currentMenu.Config = config;
				_currentMenu.Manager = this;

				if(_currentMenu.Config != null && _currentMenu.Config.OnClosed != null)
				{
					// Attached here and detached in Hide after ClosedEvent fires, so the callback
					// runs once for this menu.
					ClosedEvent += _currentMenu.Config.OnClosed;
				}

				_currentMenu.Init();

				_bus.Publish(new ContextMenuOpenedMessage(this));

				_bus.Publish(new FocusMessage(_currentMenu.WorldPosition.FromWorldToCell(), this, true, false, null, null));

				if(_currentMenu.UseOverlay)
				{
					ToggleOverlay(true);
				}
			}
		}

		private void ToggleOverlay(bool active)
		{
			Overlay.enabled = active;
			ContextMenuCamera.enabled = active;
			OverlayCamera.enabled = active;
		}

		private void OnMenuClosed()
		{
			_bus.Publish(new ContextMenuClosedMessage(this));
		}

        public void SetContextMenuVisibility(bool visible, Type type = null)
        {
            if (_currentMenu != null)
            {
                // A null type matches any open menu; otherwise the runtime type must be exactly
                // equal, so a subclass does not match.
                if (type == null || _currentMenu.GetType() == type)
                {
                    _currentMenu.SetContextMenuVisibility(visible);
                }
            }
        }

		public void Hide(Type type = null, bool fadeMusic = true)
		{
			if(_currentMenu != null)
			{
                if (type == null || _currentMenu.GetType() == type)
                {

                    _entity = null;

                    // Fired before the OnClosed callback is detached, so that callback still
                    // receives this close.
                    if (ClosedEvent != null)
                    {
                        ClosedEvent();
                    }

                    if (_currentMenu.Config != null && _currentMenu.Config.OnClosed != null)
                    {
                        ClosedEvent -= _currentMenu.Config.OnClosed;
                    }

                    _currentMenu.HideAndDestroy();
                    _currentMenu = null;

                    // The overlay is switched off even when the menu did not use it.
                    ToggleOverlay(false);
                }
			}
		}

        private void OnNavigate(Navigate navigate)
        {
            if(navigate.Action == NavigateAction.Show && navigate.HideContextMenu)
            {
                Hide(null, true);
            }
        }

		private void OnDeInitializeApp(DeInitializeApplicationMessage msg)
		{
			// Teardown on application shutdown does not raise ClosedEvent, so neither the closed
			// message nor the OnClosed callback is issued.
			if(_currentMenu != null)
			{
				_entity = null;

				if(_currentMenu.Config != null && _currentMenu.Config.OnClosed != null)
				{
					ClosedEvent -= _currentMenu.Config.OnClosed;
				}

				_currentMenu.HideAndDestroy();
				_currentMenu = null;
			}
		}
	}
}
