using Vectrics;

namespace Horde
{
    public interface IPositionProvider
    {
        Vector2D Position { get; }
    }

    public interface IDirectionProvider
    {
        Vector2D Direction { get; }
    }

    public interface IPositionDirectionProvider : IPositionProvider, IDirectionProvider
    {
    }

    /// <summary>
    /// A circle with a hard inner and a soft outer radius (bodies, seeds of the navigation grid).
    /// </summary>
    public interface ISoftCircle : IPositionProvider
    {
        float InnerRadius { get; }
        float OuterRadius { get; }
        Rectangle2D CalculateAABB(float margin = 0);
        bool Overlaps(Vector2D position, float radius);
    }
}
