/*
 * List row for one log entry: fills time and message, then activates itself; Reset hides it so the
 * list can reuse it.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Systemlog.Scripts
{
	public class SystemlogEntry : MonoBehaviour
	{
		public Text Time;
		public Text Message;

		internal void UpdateComponent(IEntry entry, string message)
		{
			Time.text = DateUtils.DateString(entry.Time.DateTime);
			Message.text = message;

			gameObject.SetActive(true);
		}

		internal void Reset()
		{
			gameObject.SetActive(false);
		}
	}
}
