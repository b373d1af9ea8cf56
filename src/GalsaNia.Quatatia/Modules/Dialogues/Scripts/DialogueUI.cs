/*
 * Listens on the message bus for a dialogue player starting. For each such message it instantiates
 * the bubble prefab under this transform and binds the new view model to that player.
 */
namespace GalsaNia.Quatatia.Modules.Dialogues.Scripts
{
	using UnityEngine;
	using GalsaNia.Core.Messages;
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Modules.Dialogues.Messages;

	public class DialogueUI : MonoBehaviour 
	{
		public DialogueViewModel BubblePrefab;

		public void Awake()
		{
			var bus = ServiceLocator.Instance.GetService<IMessageBus>();
			bus.Subscribe<DialoguePlayerStartedMessage>(OnDialoguePlayerStarted);
		}

		private void OnDialoguePlayerStarted(DialoguePlayerStartedMessage msg)
		{
			if (BubblePrefab != null)
			{
				var bubbleViewModel = Instantiate(BubblePrefab, transform, false);
				bubbleViewModel.Init(msg.Player);
			}
		}
	}
}
