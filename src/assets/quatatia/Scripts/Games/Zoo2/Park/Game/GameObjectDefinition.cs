/*
 * Plain data holder for one parsed game object: its occupied and walkable cell sets, type,
 * component references, action spot type and barricade segments.
 */
using GalsaNia.Core.Game;
using System.Collections.Generic;
using Vectrics;

namespace GalsaNia.Quatatia.Park
{
    public class GameObjectDefinition
    {
        public CellSet occupation;
        public CellSet WalkableCells;
        public string type;
        public List<GameObjectComponentRef> Components { get; set; }
        public string ActionSpotType;
        public List<LineSegment2D> Barricades;
    }
}
