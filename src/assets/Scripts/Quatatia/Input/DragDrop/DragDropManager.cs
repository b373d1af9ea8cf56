/*
 * Scene component that starts drags and routes pointer events during them. DoDragDrop instantiates
 * a cursor prefab, builds an input mode through a DragDropControle and hands it to the input
 * manager. The cursor forwards drag events back here, and they go to park input and the active
 * mode. The mode calls DestroyCursor and CancelInput when it ends, which frees the manager for the
 * next drag and re-enables swiping.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Helper.Messages;
using GalsaNia.Scripts.UI;

public class DragDropManager : MonoBehaviour
{
    /// <summary>
    /// Set when a drag starts and cleared by CancelInput; DragDropDragMode reads it when reporting
    /// an unhandled drop.
    /// </summary>
    public static object ItemBeingDragged;
    private IInputManager _inputManager;
	private IMessageBus _messageBus;
    private IInstanceManager _instanceManager;
    private DragDropCursor _cursor;
	private DragDropInputMode _currentInputMode;

	public DragDropManager()
	{
	}

    public bool IsDragging
    {
        get { return _currentInputMode != null; }
    }

    public DragDropCursor Cursor
    {
        get { return _cursor; }
    }

    public IInputManager InputManager
    {
        get { return _inputManager; }
    }

    public void Awake()
	{
		_inputManager = ServiceLocator.Instance.GetService<IInputManager>();
		_messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
		_messageBus.Subscribe<ToggleCursorVisibilityMesssage>(ToggleCursorVisibility);
        // Registers this component in the service locator so other code can resolve the manager.
        ServiceLocator.Instance.RegisterSingleton<DragDropManager, DragDropManager>(null, this);
	}

	public void DoDragDrop(object draggedObject, Sprite sprite, DragDropControle controle = null, DragCursorType DragIconDescription = DragCursorType.Default)
    {
        // Only one drag runs at a time; a request while one is active is ignored.
        if (_currentInputMode != null)
        {
            return;
        }

		ItemBeingDragged = draggedObject;

        // The prefab path comes from the enum name, so DragCursorType.Default loads
        // Prefabs/UI/DragIcons/Default.
        var prefab = Resources.Load<GameObject>("Prefabs/UI/DragIcons/" + DragIconDescription.ToString());
        var cursorGameObject = GameObject.Instantiate(prefab, gameObject.transform);
        _cursor = cursorGameObject.GetComponent<DragDropCursor>();
        _cursor.Manager = this;
        _cursor.DragDropIcon.sprite = sprite;

		// Without a custom controle, a default one yields the plain DragDropDragMode.
		if (controle == null)
			controle = new DragDropControle(draggedObject);
		
        _currentInputMode = controle.CreateInputMode(this, _messageBus, draggedObject, _cursor.DragDropIcon);
        _inputManager.StartInputMode(_currentInputMode);
    }

    public void DoDragDrop(IDragObjectDataProvider data)
    {
        if (data.DragSource == null || _currentInputMode != null)
            return;

        ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("Stereo Out_gui_drag");

        DoDragDrop(data.DragSource, data.Sprite, data.DragControle, data.DragCursorType);
        // Swiping stays disabled until CancelInput re-enables it at the end of the drag.
        _messageBus.Publish(new ChangeSwipeEnabledStateMessage(this, false));
    }

	public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Park input sees every drag event first, even when no drag mode is active.
        ParkInputComponent.Instance.OnDrag(eventData);

        if (_currentInputMode!=null)
        {
            _currentInputMode.OnDrag(eventData);
        }
        
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        ParkInputComponent.Instance.OnEndDrag(eventData);

        // The drop sound plays on every end drag, whether or not a drag mode was running.
        ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("Stereo Out_gui_drop");

        if(_currentInputMode != null)
        {
            _currentInputMode.OnEndDrag(eventData);
        }

        // Pointer-up reaches park input only after the mode has handled the release.
        ParkInputComponent.Instance.OnPointerUp(eventData);
    }

    public void DestroyCursor()
    {
		// The _cursor reference is kept after destruction; Unity's null check treats it as null
		// once it is destroyed, which ToggleCursorVisibility relies on.
		_cursor.Destroy();
    }

    public void CancelInput()
    {
		// Clearing the mode turns IsDragging false and lets the next DoDragDrop proceed.
		_currentInputMode = null;
		ItemBeingDragged = null;
		_messageBus.Publish(new ChangeSwipeEnabledStateMessage(this, true));
    }

    public void RegisterCursor(DragDropCursor dragDropCursor)
    {
        _cursor = dragDropCursor;
    }

    public void ToggleCursorVisibility(ToggleCursorVisibilityMesssage msg)
    {
        if (_cursor != null && _cursor.gameObject != null)
        {
            _cursor.gameObject.SetActive(msg.visibility);
        }
    }
}

/// <summary>
/// Carries the visibility flag that ToggleCursorVisibility applies to the cursor object.
/// </summary>
public class ToggleCursorVisibilityMesssage : MessageBase
{
    public bool visibility;

    public ToggleCursorVisibilityMesssage(object sender, bool visibility) : base(sender)
    {
        this.visibility = visibility;
    }
}
