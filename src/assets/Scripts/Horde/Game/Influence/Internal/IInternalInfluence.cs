/*
 * An internal influence that also exposes a nullable focus position.
 */
namespace Horde.Game.Influence.Internal
{
	using Vectrics;

	public interface IInternalInfluence : IMovingObjectInfluence
	{
		Vector2D? FocusPosition { get; }
	}
}
