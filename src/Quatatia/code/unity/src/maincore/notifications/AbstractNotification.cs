/*
 * Base behaviour for popup notifications. It builds buttons from NotificationButton descriptions,
 * receives typed data and drives the Animator bool "IsOpen" to open and close. The non-generic
 * class fixes the data type to INotificationData. On awake it creates the button list, subscribes
 * to CloseCurrentPopupMessage and caches the Animator, and Init then publishes PopupOpenedMessage.
 * SetData casts the data to T and hands it to the subclass's ProcessData. Close runs the _onClose
 * callback and deregisters the buttons, then either clears IsOpen or, with no animator, removes
 * the buttons and asks Manager to close the current popup. OnClosed and the close message do the
 * same teardown and report back to Manager.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class AbstractNotification : AbstractNotification<GalsaNia.Quatatia.Modules.Notifications.INotificationData>
{
}

[RequireComponent(typeof(Animator))]
public abstract class AbstractNotification<T> : ViewModelBehavior, GalsaNia.Quatatia.Modules.Notifications.INotification where T : GalsaNia.Quatatia.Modules.Notifications.INotificationData
{
	public LayoutGroup ButtonGroup;
	public GameObject ButtonPrefab;
	public GameObject GreenButtonPrefab;
    public GameObject NegativeButtonPrefab;
	protected GalsaNia.Quatatia.Modules.Notifications.NotificationButton.NotificationDelegate _onClose;
	protected List<GalsaNia.Quatatia.Modules.Notifications.NotificationButton> _buttons;
	public int NotificationId { get; set; }
	public MongoId Id { get; set; }
	protected GalsaNia.Quatatia.Modules.Notifications.INotificationData _notificationData;
	protected T _data;
	protected T Data { get { return _data; } }
	private Animator _animator;
	/// <summary>
	/// The open state is the Animator parameter "IsOpen", so this property needs _animator, which
	/// OnAwake assigns.
	/// </summary>
	protected bool IsOpen { get{ return _animator.GetBool("IsOpen"); } set{ _animator.SetBool("IsOpen", value); } }

	public PopupManager Manager { get; set; }

    protected override void Init()
    {
        base.Init();
        // GetType() gives the concrete subclass, so listeners see for example StandardNotification
        // and not this base type.
        _bus.Publish(new PopupOpenedMessage(this, GetType()));
    }

    public override void OnAwake()
	{
		base.OnAwake();
		_buttons = new List<GalsaNia.Quatatia.Modules.Notifications.NotificationButton>();
		_bus.Subscribe<CloseCurrentPopupMessage>(OnCloseMessage);
		_animator = GetComponent<Animator>();
    }

	protected override void LateInit()
	{
		base.LateInit();
	}

	public void AddButtons(IEnumerable<GalsaNia.Quatatia.Modules.Notifications.NotificationButton> buttons)
	{
		if(buttons != null)
			foreach(var button in buttons)
				AddButton(button);
	}
	public virtual void OnClosed()
	{
		foreach(var button in _buttons)
			button.Deregister();
		// The list is replaced, not cleared, after each button has removed its listener.
		_buttons = new List<GalsaNia.Quatatia.Modules.Notifications.NotificationButton>();
        if (ButtonGroup != null)
            ButtonGroup.transform.DestroyChildren();
		_notificationData = null;
        // Passes false for the queue argument, where the close-message handler passes on
        // msg.ClearQueue.
        Manager.CloseCurrentPopup(false);
    }

	public virtual void Open()
	{
		// Needs a CanvasGroup on the same object; alpha is set to 0 here and is not raised
		// anywhere in this class.
		GetComponent<CanvasGroup>().alpha = 0;
		gameObject.SetActive(true);
		IsOpen = true;
	}

	public virtual void Close()
	{
		// The close callback runs before the buttons are deregistered.
		if (_onClose != null)
			_onClose(this);

		InternalClose();
	}

	protected void InternalClose()
	{
		foreach(var button in _buttons)
			button.Deregister();
		// With an Animator only IsOpen is cleared, and the buttons stay in the list and the
		// hierarchy until OnClosed removes them; without one, cleanUp runs at once.
		if(_animator)
        {
			IsOpen = false;
		}
		else
        {
			cleanUp();
		}
	}

	private void cleanUp()
    {
		_buttons = new List<GalsaNia.Quatatia.Modules.Notifications.NotificationButton>();
		if (ButtonGroup != null)
			ButtonGroup.transform.DestroyChildren();
		Manager.CloseCurrentPopup(false);
	}

	public void SetData(GalsaNia.Quatatia.Modules.Notifications.INotificationData data)
	{
		_notificationData = data;
		// The cast throws InvalidCastException when data is not a T; _notificationData keeps the
		// untyped reference that GetData returns.
		_data = (T) data;
		this.ProcessData((T) data);
	}

	public GalsaNia.Quatatia.Modules.Notifications.INotificationData GetData()
	{
		return _notificationData;
	}

	protected abstract void ProcessData(T data);

	void OnCloseMessage(CloseCurrentPopupMessage msg)
	{
        foreach (var button in _buttons)
            button.Deregister();
        _buttons = new List<GalsaNia.Quatatia.Modules.Notifications.NotificationButton>();
        if (ButtonGroup != null)
            ButtonGroup.transform.DestroyChildren();
		_notificationData = null;
		Manager.CloseCurrentPopup(msg.ClearQueue);
	}
	
	void AddButton(GalsaNia.Quatatia.Modules.Notifications.NotificationButton buttonInfo)
	{
        GameObject buttonGo;
        // Positive gets GreenButtonPrefab, Negative gets NegativeButtonPrefab and any other type
        // gets ButtonPrefab; each one is placed under ButtonGroup without keeping its world
        // position.
        if (buttonInfo.Type == GalsaNia.Quatatia.Modules.Notifications.NotificationButtonType.Positive)
        {
            buttonGo = Instantiate(GreenButtonPrefab, ButtonGroup.transform, false);
        }
        else if (buttonInfo.Type == GalsaNia.Quatatia.Modules.Notifications.NotificationButtonType.Negative)
        {
            buttonGo = Instantiate(NegativeButtonPrefab, ButtonGroup.transform, false);
        }
        else
        {
            buttonGo = Instantiate(ButtonPrefab, ButtonGroup.transform, false);
        }
        var button = buttonGo.GetComponent<Button>();
		// Only instances that have a Button are registered and tracked, but the new object is
		// selected either way, so the last button added ends up with UI focus.
		if (button)
		{
			buttonInfo.Register(button);
			buttonInfo.Notification = this;
			_buttons.Add(buttonInfo);
		}
		EventSystem.current.SetSelectedGameObject(buttonGo);
	}

    protected void HideButtons()
    {
        foreach (var button in _buttons)
        {
            button.Hide();
        }
    }

    protected void ShowButtons()
    {
        foreach (var button in _buttons)
        {
            button.Show();
        }
    }
}
