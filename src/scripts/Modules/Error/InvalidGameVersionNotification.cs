/*
 * Notification for an unsupported game version: it copies title and body text from the error data,
 * and its close action opens a store page through Application.OpenURL instead of dismissing it.
 */
using GalsaNia.Quatatia.Modules.Error;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Error
{
	public class InvalidGameVersionNotification : AbstractNotification<ErrorNotificationData>
	{
		public Text Title;
		public Text Content;
		protected override void ProcessData (ErrorNotificationData data)
		{
			Title.text = data.Title;
			Content.text = data.Content;
		}

		public override void Close()
		{
			OpenStore();
		}

		private void OpenStore()
		{
			Application.OpenURL("market://details?id=com.alvario.zoo2animalpark");
		}
	}
}
