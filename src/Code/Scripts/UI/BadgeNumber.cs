/*
 * Shows a number on a badge: Count writes it into the text, and SetActive shows or hides the
 * background and the text together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Scripts.UI
{
public class BadgeNumber : MonoBehaviour
{
	public Image Background;
	public Text Counter;

	public int Count
	{
		set{
			Counter.text = value.ToString();
		}
	}

	public void SetActive(bool active)
	{
		Background.gameObject.SetActive(active);
		Counter.gameObject.SetActive(active);
	}
}
}
