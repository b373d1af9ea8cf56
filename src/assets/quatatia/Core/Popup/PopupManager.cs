/*
 * Queues popup requests that arrive on the message bus and shows them one at a time, when the UI
 * manager calls ShowNext. ShowPopup drops a request that matches one already queued or open;
 * otherwise it queues the request and enlists this manager with the UI manager. ShowNext picks the
 * highest-priority queued request whose flags pass the current show flags, builds or reuses its
 * view and makes it the active popup. Show flags are a bit set changed by loading-screen,
 * input-mode and flag messages. CloseCurrentPopup hides the active popup, publishes
 * PopupClosedMessage and hides the overlay.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.UIManagement;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia;
using System;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Messages;
using System.Linq;
using GalsaNia.Core.Game.Input;
using Assets.Quatatia.Modules.Notifications.Messages;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour, IUIProvider
{
    private IMessageBus _messageBus;

    public Image ModalOverlay;
    public Canvas PopupCanvas;
    public Canvas BalanceCanvas;
    public GameObject Advisor;

    /// <summary>
    /// Pending requests in arrival order; ShowNext sorts only when choosing, so requests of equal
    /// priority come out in this order.
    /// </summary>
    private List<ShowPopupMessage> _popupQueue;
    private GameObject _activePopup;
    private Type _activePopupType;
    private PopupFlag _showFlags;
    private IInputManager _inputManager;
    private IUIManager _uiManager;

    private void Awake()
    {
        _showFlags = PopupFlag.Default;
        IServiceLocator serviceLocator = ServiceLocator.Instance;
        _messageBus = serviceLocator.GetService<IMessageBus>();
        _messageBus.Subscribe<ShowPopupMessage>(ShowPopup);

        _messageBus.Subscribe<ShowLoadingScreenMessage>(OnShowLoadingScreen);
        _messageBus.Subscribe<LoadingScreenHiddenMessage>(OnLoadingScreenHidden);

        _messageBus.Subscribe<SetPopupManagerFlagMessage>(OnSetPopupManagerFlag);

        _inputManager = serviceLocator.GetService<IInputManager>();
        _inputManager.OnInputModeChanged += OnInputModeChanged;

        _popupQueue = new List<ShowPopupMessage>();

        _uiManager = serviceLocator.GetService<IUIManager>();
    }

    public INotification GetActiveNotification()
    {
        if (_activePopup != null)
            return _activePopup.GetComponent<INotification>();

        return null;
    }

    /// <summary>
    /// With nothing open, no close message is sent, but the state is still reset and the overlay
    /// hidden. When clearQueue is true the queue is emptied without reporting to the UI manager;
    /// when false the queue is kept and UIElementRemoved is reported.
    /// </summary>
    public void CloseCurrentPopup(bool clearQueue = false)
    {
        if (_activePopup != null)
        {
            _activePopup.SetActive(false);
            _messageBus.Publish(new PopupClosedMessage(this, _activePopupType));
        }

        _activePopup = null;
        _activePopupType = null;

        HideOverlay();

        if (clearQueue)
        {
            _popupQueue.Clear();
        }
        else
        {
            _uiManager.UIElementRemoved();
        }
    }

    public bool HasNext()
    {
        return _popupQueue.Count > 0;
    }

    private void ShowPopup(ShowPopupMessage message)
    {
        var open = CheckIfPopupIsOpen(message);

        if (!open)
        {
            _popupQueue.Add(message);
            _uiManager.AddToQueue(this);
        }
    }

    /// <summary>
    /// Returns true when the request's Data equals that of any pending request, whatever its type,
    /// or when both type and data match the active popup. With no popup active, the last queued
    /// request is compared instead.
    /// </summary>
    private bool CheckIfPopupIsOpen(ShowPopupMessage message)
    {
        Type activePopupType = _activePopupType;

        INotificationData activePopupData = null;

        foreach (var item in _popupQueue)
        {
            if (item.Data.Equals(message.Data))
            {
                return true;
            }
        }

        if (activePopupType == null)
        {
            var info = _popupQueue.LastOrDefault();
            if (info != null)
            {
                activePopupType = info.PopupType;
                activePopupData = info.Data;
            }
            
        }
        else
        {
            activePopupData = _activePopup.GetComponent<INotification>().GetData();
        }

        return (activePopupType != null && activePopupType == message.PopupType && activePopupData.Equals(message.Data));
    }

    /// <summary>
    /// Example: pending priorities 1, 5, 5, all passing the flags. The stable descending sort
    /// yields the first 5, its view is built, index is 1 and it leaves the queue. An empty queue,
    /// or no request passing the flags, gives false with index 0.
    /// </summary>
    public bool ShowNext(out int index)
    {
        index = 0;

        if (_popupQueue.Count > 0)
        {
            var order = _popupQueue.OrderByDescending(e => e.Data.Priority);

            var info = order.FirstOrDefault(p => MayShowPopup(p.Data.DefaultPopupsFlags));

            if (info != null)
            {
                BuildFrontendPopup(info.PopupType, info.Buttons, info.Data);
                index = _popupQueue.IndexOf(info);
                _popupQueue.RemoveAt(index);
                return true;
            }
        }

        return false;
    }

    private void OnSetPopupManagerFlag(SetPopupManagerFlagMessage msg)
    {
        if (msg.EnableFlag)
        {
            _showFlags = _showFlags | msg.Flag;
        }
        else
        {
            _showFlags = _showFlags & ~msg.Flag;
        }

        // A flag change can unblock a waiting popup, so the UI manager is asked to show the next
        // element now.
        _uiManager.ShowNext();
    }

    /// <summary>
    /// Example: with only LoadingScreen set, a popup whose default flags include LoadingScreen
    /// passes and one without it waits; with no flags set, every popup passes.
    /// </summary>
    private bool MayShowPopup(PopupFlag flags)
    {
        return _showFlags == 0 || (_showFlags & flags) != 0;
    }


    /// <summary>
    /// Unlike OnSetPopupManagerFlag, this handler and the loading-screen handlers change flags
    /// without asking the UI manager to show anything.
    /// </summary>
    private void OnInputModeChanged(object sender, EventArgs e)
    {
        if (!_inputManager.IsDefaultInputMode())
        {
            _showFlags |= PopupFlag.NotDefaultInputMode;
        }
        else
        {
            _showFlags &= ~PopupFlag.NotDefaultInputMode;
        }
    }

    private void OnShowLoadingScreen(ShowLoadingScreenMessage msg)
    {
        _showFlags |= PopupFlag.LoadingScreen;
    }

    private void OnLoadingScreenHidden(LoadingScreenHiddenMessage msg)
    {
        _showFlags &= ~PopupFlag.LoadingScreen;
    }

    /// <summary>
    /// Throws when no prefab exists. The instance is parented to this object and left inactive, so
    /// later calls for the same type find it as a child and reuse it.
    /// </summary>
    private GameObject LoadPopup(string name)
    {
        var prefabPath = string.Format("Prefabs/UI/Notifications/{0}", name);

        var prefab = Resources.Load<GameObject>(prefabPath);

        if (prefab != null)
        {
            var popup = Instantiate(prefab, transform, false);
            popup.name = name;

            popup.SetActive(false);
            return popup;
        }
        else
        {
            throw new Exception("No prefab found for notification " + name);
        }
    }

    /// <summary>
    /// A prefab is loaded only when no child has the component, and it is loaded by type.Name, so
    /// prefab names must equal popup class names.
    /// </summary>
    public void BuildFrontendPopup(Type type, IEnumerable<NotificationButton> buttons, INotificationData data)
    {
        bool found = false;
        foreach (Transform child in transform)
        {
            var comp = child.GetComponent(type);
            if (comp != null)
            {
                InitializePopup(comp, type, buttons, data);
                found = true;
                break;
            }
        }

        if (!found)
        {
            var popup = LoadPopup(type.Name);
            InitializePopup(popup.GetComponent(type), type, buttons, data);
        }
    }

    /// <summary>
    /// _activePopup is set before Open and ShowOverlay, because ShowOverlay hides the overlay when
    /// it is null. With ShowBalance the balance canvas goes one above the popup canvas, otherwise
    /// two below; popup order 10 gives 11 or 8.
    /// </summary>
    private void InitializePopup(Component mm, Type type, IEnumerable<NotificationButton> buttons, INotificationData data)
    {
        var windoMode = data.WindowMode;

        INotification panel =  (INotification)mm;
        panel.Manager = this;
        panel.SetData(data);
        panel.AddButtons(buttons);
        _activePopup = mm.gameObject;
        _activePopupType = type;
        panel.Open();

        if ((windoMode & WindowMode.ShowOverlay) != 0)
            ShowOverlay();

        if ((windoMode & WindowMode.ShowBalance) != 0)
            BalanceCanvas.sortingOrder = PopupCanvas.sortingOrder + 1;
        else
            BalanceCanvas.sortingOrder = PopupCanvas.sortingOrder - 2;
    }

    private Dictionary<string, object> BuildDictionaryFromParams(params object[] data)
    {
        var result = new Dictionary<string, object>();

        for (int i = 0; i < data.Length; i+=2)
        {
            result.Add(data[i].ToString(), data[i+1]);
        }

        return result;
    }

    private void ShowOverlay()
    {
        if (_activePopup != null)
        {
            ModalOverlay.gameObject.SetActive(true);
        }
        else
        {
            HideOverlay();
        }
    }

    /// <summary>
    /// Hiding the overlay also reactivates the advisor object.
    /// </summary>
    private void HideOverlay()
    {
        Advisor.gameObject.SetActive(true);
        ModalOverlay.gameObject.SetActive(false);
    }
}
