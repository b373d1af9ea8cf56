/*
 * Draws editor gizmos for the cells a selected entity occupies, with its anchor cell in red and
 * the other cells in translucent white.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

public class GameEntityEditorComponent : MonoBehaviour 
{
    private GameEntity _subject;

    public GameEntity Subject
    {
        set { _subject = value; }
    }

    public Cell Position
    {
        get { return _subject.Spatial.Cell; }
    }

    public void OnDrawGizmosSelected()
    {
        // Returns quietly when no subject, spatial module or occupied-cell list is present.
        var spatialModule = _subject != null ? _subject.Spatial : null;
        var occCells = spatialModule != null ? spatialModule.OccupiedCells : null;

        if (occCells == null)
        {
            return;
        }

        Color gizmoColor = new Color(1, 1, 1, 0.5f);

        foreach (var each in occCells)
        {
            each.DrawGizmo(each != _subject.Spatial.Cell ? gizmoColor : Color.red);
        }
    }
}
