/*
 * Looks up the message bus and input manager when the component wakes, before any pointer event
 * can reach it. Entering the button does nothing. Leaving it returns early when the current input
 * mode is playing, feeding or enclosure cleaning, and otherwise ends without further work.
 */
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Needs.Care;
using GalsaNia.Quatatia.Modules.Animals.Needs.Play;

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Rotate camera button.
/// </summary>
public class RotateCameraButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

	private IMessageBus _bus;

	private IInputManager _inputManager;

	private void Awake()
	{
		_bus = ServiceLocator.Instance.GetService<IMessageBus>();
		_inputManager = ServiceLocator.Instance.GetService<IInputManager>();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (_inputManager.GetCurrentInputMode() is PlayingInputMode || _inputManager.GetCurrentInputMode() is FeedingInputMode || _inputManager.GetCurrentInputMode() is CleanEnclosureInputMode)
		{
			return;
		}
	}
}
