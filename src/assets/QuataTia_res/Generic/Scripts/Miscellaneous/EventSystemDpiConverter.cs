using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
public class EventSystemDpiConverter : MonoBehaviour
{
    public int baseDpi = 170;

    private void Awake()
    {
        EventSystem eventSystem = GetComponent<EventSystem>();
        eventSystem.pixelDragThreshold = eventSystem.pixelDragThreshold * (int)Screen.dpi / baseDpi;  
    }
}
