/*
 * Clickable scene object that forwards clicks to its WaitForPlayerClick handler, which must be
 * assigned. Pointer enter and exit do nothing.
 */
using CinemaDirector.GalsaNia;

namespace GalsaNia.Quatatia.Modules.Cutscenes.Scripts
{
    public class PandaBoxScript : UnityEngine.MonoBehaviour, IClickableSceneObject
    {
        public WaitForPlayerClick ClickHandler;

        public void OnClicked()
        {
            ClickHandler.OnClick();
        }

        public void OnPointerEnter()
        {
        }

        public void OnPointerExit()
        {
        }
    }
}
