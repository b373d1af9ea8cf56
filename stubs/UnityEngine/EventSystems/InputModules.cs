// Part of the Unity engine stand-in: the input modules and raycasters of the event system: no device
// is read, so they send no events; their settings are kept.
namespace UnityEngine.EventSystems
{
    public abstract class PointerInputModule : BaseInputModule
    {
    }

    public class StandaloneInputModule : PointerInputModule
    {
        public bool forceModuleActive { get; set; }
    }

    public class TouchInputModule : PointerInputModule
    {
        public bool forceModuleActive { get; set; }
    }

    [RequireComponent(typeof(Camera))]
    public class PhysicsRaycaster : BaseRaycaster
    {
        public override Camera eventCamera
        {
            get { return GetComponent<Camera>(); }
        }
    }
}
