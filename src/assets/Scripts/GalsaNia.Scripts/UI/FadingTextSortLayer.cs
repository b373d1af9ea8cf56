/*
 * Layer choice for fading text: in game or overlay.
 */
namespace GalsaNia.Scripts.UI
{
	public enum FadingTextSortLayer
	{
		Ingame,
		Overlay
	}
}
