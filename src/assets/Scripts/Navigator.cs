/*
 * Shows and closes UI windows kept as children of this object, driven by messages from the bus.
 * Each Navigate request is stored in _toNavigate, and ShowWindow scans the children for a
 * component of the requested type, activating the match and deactivating the rest. If no child
 * matches, the prefab is loaded from Resources and instantiated inactive, and the same request is
 * replayed through handleNavigation so that the second scan finds it. UpdateVisibilities then sets
 * the overlay, the balance canvas order and the advisor from the mode flags. Closing or hiding can
 * destroy the oldest cached window and replays the last song.
 */
using System;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;
using UnityEngine.UI;

public class Navigator : MonoBehaviour, INavigator
{
    /// <summary>
    /// Once a close leaves this many children or more, the child at index 0 is destroyed; for
    /// example, with 4 windows loaded, closing any of them destroys the first child.
    /// </summary>
    public const int MAX_WINDOWS_IN_CACHE = 4;
    public Canvas WindowCanvas;
    public Canvas BalanceCanvas;
    public GameObject AdvisorContainer;
    /// <summary>
    /// Pending request, set on every Navigate and cleared once a matching child is shown or closed;
    /// still being non-null after the scan means the window must first be loaded.
    /// </summary>
    private Navigate _toNavigate;
    /// <summary>
    /// Request whose window is on screen; it is null after close, hide or deinit, and then
    /// OnPopupClosed does nothing.
    /// </summary>
    private Navigate _currentNavigate;
    public Image ModalOverlay;
    private IMessageBus _bus;
    private IMusicManager _musicManager;
    /// <summary>
    /// Name returned by the music manager for the shown window's music, replayed by OnClosed; null
    /// when that window had no music.
    /// </summary>
    private string _lastSong;
    public Navigate CurrentNavigate
    {
        get { return _currentNavigate; }
    }

    /// <summary>
    /// Services are fetched here, so IMessageBus and IMusicManager must be registered with
    /// ServiceLocator before this component wakes.
    /// </summary>
    private void Awake()
    {
        _bus = ServiceLocator.Instance.GetService<IMessageBus>();
        _musicManager = ServiceLocator.Instance.GetService<IMusicManager>();
        _bus.Subscribe<Navigate>(handleNavigation);
        _bus.Subscribe<DeInitializeApplicationMessage>(OnDeinit);
        _bus.Subscribe<PopupClosedMessage>(OnPopupClosed);
        _bus.Subscribe<HideAllWindowsMessage>(OnHideAll);
    }

    /// <summary>
    /// Reapplies the current window's mode flags after a popup closes, which restores the overlay,
    /// the balance order and the advisor state.
    /// </summary>
    private void OnPopupClosed(PopupClosedMessage obj)
    {
        if (_currentNavigate != null)
        {
            UpdateVisibilities(_currentNavigate.Mode);
        }
    }

    private void OnHideAll(HideAllWindowsMessage msg)
    {
        HideAll();
    }

    /// <summary>
    /// The instance is named after the window and left inactive; the WindowLoaded call after it
    /// replays the pending request, and that replay is what activates the instance. A missing
    /// prefab throws before the replay, so _toNavigate stays set.
    /// </summary>
    private void LoadWindow(string name)
    {
        var path = string.Format("Prefabs/UI/Windows/{0}", name);
        var windowPrefab = Resources.Load<GameObject>(path);
        if (windowPrefab != null)
        {
            var window = Instantiate(windowPrefab, transform, false);
            window.name = name;
            window.SetActive(false);
        }
        else
        {
            throw new Exception("Could not find prefab for window '" + name + "'");
        }
        WindowLoaded(name);
    }

    /// <summary>
    /// Replays the still-pending request, so ShowWindow runs a second time and now finds the
    /// instance just created.
    /// </summary>
    private void WindowLoaded(string level)
    {
        if (_toNavigate != null)
        {
            handleNavigation(_toNavigate);
        }
    }

    /// <summary>
    /// The request is stored first because ShowWindow and CloseWindow look up the window type
    /// through _toNavigate rather than through their own parameters.
    /// </summary>
    private void handleNavigation(Navigate navigateTarget)
    {
        _toNavigate = navigateTarget;

        switch (navigateTarget.Action)
        {
            case NavigateAction.Show:
                ShowWindow(navigateTarget.ScreenType, navigateTarget.Mode, navigateTarget.WindowAction, navigateTarget.Animate, navigateTarget.Music);
                break;
            case NavigateAction.Close:
                CloseWindow(navigateTarget.ScreenType);
                break;
        }
    }

    private void ShowWindow(Type windowType, WindowMode mode, BaseWindowAction windowAction, bool animate, string music = null, bool keepWindowAction = false)
    {
        ModalOverlay.gameObject.SetActive(false);
        foreach (Transform child in transform)
        {
            // A match clears _toNavigate, so every later child yields null and is deactivated;
            // only the first child carrying the type is shown.
            var window = _toNavigate == null ? null : child.GetComponent(_toNavigate.ScreenType);
            if (window != null)
            {
                _currentNavigate = _toNavigate;
                _toNavigate = null;
                var baseWindow = child.GetComponent<BaseWindow>();
                _currentNavigate.WindowInstance = baseWindow;
                var canvasGroup = child.GetComponent<CanvasGroup>();
                // The window starts fully transparent when animate is true and fully opaque
                // otherwise.
                canvasGroup.alpha = animate ? 0 : 1;
                baseWindow.Animate = animate;
                if (baseWindow is IWindowActionProvider)
                {
                    (baseWindow as IWindowActionProvider).SetWindowAction(windowAction);
                }
                child.gameObject.SetActive(true);
                var canvas = child.gameObject.GetComponent<Canvas>();
                if (canvas != null)
                {
                    // Turning overrideSorting off makes a nested canvas take its sorting from the
                    // parent canvas.
                    canvas.overrideSorting = false;
                }
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
        // Still being set means no child matched, so the prefab is loaded. Its replay runs
        // ShowWindow again, so the mode and music handling below runs once inside the replay and
        // again here.
        if (_toNavigate != null)
        {
            LoadWindow(_toNavigate.ScreenType.Name);
        }
        UpdateVisibilities(mode);
        if (music != null)
        {
            _lastSong = _musicManager.SetSoundLoop(music, 0.5f, true);
        }
        else
        {
            _lastSong = null;
        }
    }

    private void UpdateVisibilities(WindowMode mode)
    {
        // WindowMode is treated as bit flags; for example, ShowOverlay|ShowAdvisor turns the
        // overlay and advisor on and puts the balance canvas just below the overlay.
        ModalOverlay.gameObject.SetActive((mode & WindowMode.ShowOverlay) != 0);

        if ((mode & WindowMode.ShowBalance) != 0)
        {
            // With ShowBalance the balance canvas sits one above the window canvas; otherwise it
            // sits one below the overlay canvas, which then covers it.
            BalanceCanvas.sortingOrder = WindowCanvas.sortingOrder + 1;
        }
        else
        {
            BalanceCanvas.sortingOrder = (ModalOverlay.GetComponent<Canvas>().sortingOrder - 1);
        }
        if ((mode & WindowMode.ShowAdvisor) != 0)
        {
            AdvisorContainer.gameObject.SetActive(true);
        }
        else
        {
            AdvisorContainer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The lookup uses _toNavigate.ScreenType, and windowType only goes into the published message.
    /// Only the first matching child is considered: if its MayClose is false, the loop stops and
    /// nothing changes, and the request stays pending.
    /// </summary>
    private void CloseWindow(Type windowType)
    {
        var closed = false;
        foreach (Transform child in transform)
        {
            var window = child.GetComponent(_toNavigate.ScreenType);
            if (window != null)
            {
                var baseWindow = window.GetComponent<BaseWindow>();
                if (baseWindow.MayClose)
                {
                    closed = true;
                    _toNavigate = null;
                    _currentNavigate = null;
                    child.gameObject.SetActive(false);
                    _bus.Publish(new WindowClosedMessage(this, windowType));
                }
                break;
            }
        }
        if (closed)
        {
            ModalOverlay.gameObject.SetActive(false);
            // After a close the overlay is hidden and the advisor shown, whatever the closed
            // window's mode was.
            AdvisorContainer.gameObject.SetActive(true);
            OnClosed();
        }
    }

    private void OnClosed()
    {
        if (transform.childCount >= MAX_WINDOWS_IN_CACHE)
        {
            Destroy(transform.GetChild(0).gameObject);
        }
        if (_lastSong != null)
        {
            _musicManager.SetSoundLoop(_lastSong, 0.5f, true);
        }
    }

    /// <summary>
    /// Every child with a BaseWindow is deactivated and announced as closed, while children without
    /// one keep their state; OnClosed runs even when nothing was open.
    /// </summary>
    private void HideAll()
    {
        ModalOverlay.gameObject.SetActive(false);
        foreach (Transform child in transform)
        {
            var window = child.GetComponent<BaseWindow>();
            if (window != null)
            {
                _toNavigate = null;
                _currentNavigate = null;
                child.gameObject.SetActive(false);
                _bus.Publish(new WindowClosedMessage(this, window.GetType()));
            }
        }
        OnClosed();
    }

    /// <summary>
    /// Both requests are cleared and every child deactivated before DestroyChildren is called, and
    /// the overlay is hidden last.
    /// </summary>
    private void OnDeinit(DeInitializeApplicationMessage msg)
    {
        _toNavigate = null;
        _currentNavigate = null;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
        transform.DestroyChildren();
        ModalOverlay.gameObject.SetActive(false);
    }
}
