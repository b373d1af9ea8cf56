/*
 * Trigger action that starts a dialogue by id after a delay. Execute runs a coroutine through the
 * shared coroutine starter. The coroutine waits delay_seconds and checks every frame until the
 * dialogue manager no longer reports dialogues blocked. It then looks up the template, starts its
 * root text and publishes a message that hides the context menu.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Collections.Generic;
    using UnityEngine;
    using GalsaNia.Quatatia.Modules.Dialogues;
    using GalsaNia.WonderlandEditor;
    using GalsaNia.Quatatia.Input.ContextMenu;

    [Serializable]
    public class PlayDialogueAction : VOAction, IDialogueAction
	{
		[TypeConverter(typeof(DialogueFieldConverter))]
		public string dialogue_id { get; set; }
		public bool use_provider { get; set; }
        public float delay_seconds { get; set; }

		public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
		{
			GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Core.Util.ICoroutineStarter>().StartCoroutine(DelayEvent());
		}

		private IEnumerator DelayEvent()
		{
			yield return new WaitForSeconds(delay_seconds);

			var manager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IDialogueManager>();
			// Checked once per frame with no time limit.
			while (manager.DialoguesBlocked)
			{
				yield return null;
			}

			var template = manager.GetDialogueById(dialogue_id);
			manager.StartDialogue(template.text);

			GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish<SetContextMenuVisibilityMessage>(new SetContextMenuVisibilityMessage(this, false, null));
		}
	}
}
