/*
 * Scales the EventSystem's drag threshold once at Awake by the screen DPI relative to baseDpi, so
 * a drag needs a similar physical distance on denser screens.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
public class EventSystemDpiConverter : MonoBehaviour
{
    public int baseDpi = 170;

    private void Awake()
    {
        EventSystem eventSystem = GetComponent<EventSystem>();
        // Multiplication runs before the integer division, so 10 * 340 / 170 gives 20; when
        // Screen.dpi reports 0 (unknown) the threshold stays as it was.
        eventSystem.pixelDragThreshold = Screen.dpi > 0 ? eventSystem.pixelDragThreshold * (int)Screen.dpi / baseDpi : eventSystem.pixelDragThreshold;  
    }
}
