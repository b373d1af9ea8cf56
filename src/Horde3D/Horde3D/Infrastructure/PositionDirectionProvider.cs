/*
 * Implements the position and direction provider interfaces. The structs return the values fixed
 * at construction, while DynamicPositionDirection reads its two providers on every access.
 */
using Vectrics;

namespace Horde
{
	public struct StaticDirection : IDirectionProvider
	{
		private Vector2D _dir;
		public StaticDirection(Vector2D dir) { _dir = dir; }
		public Vector2D Direction { get { return _dir; } }
	}

	public struct StaticPositionDirection : IPositionDirectionProvider
	{
		private Vector2D _pos;
		private Vector2D _dir;
		public StaticPositionDirection(Vector2D pos, Vector2D dir) { _pos = pos; _dir = dir; }
		public Vector2D Position { get { return _pos; } }
		public Vector2D Direction { get { return _dir; } }
	}

    public class DynamicPositionDirection : IPositionDirectionProvider
    {
        private IPositionProvider _pos;
        private IDirectionProvider _dir;
        /// <summary>
        /// No values are cached, so each read reflects the providers' current state.
        /// </summary>
        public DynamicPositionDirection( IPositionProvider pos, IDirectionProvider dir ) { _pos = pos; _dir = dir; }
        public Vector2D Position { get { return _pos.Position; } }
        public Vector2D Direction { get { return _dir.Direction; } }
    }
    
    public struct StaticPosition : IPositionProvider
    {
        private Vector2D _pos;
        public StaticPosition( Vector2D pos ) { _pos = pos; }
        public Vector2D Position { get { return _pos; } }
    }
}
