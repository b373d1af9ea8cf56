/*
 * Positions one highlight arrow over a game entity at the average center of the cells it occupies,
 * and lifts it by the bounce offset shared through its EntityHighlightRenderComponent. The size
 * and the screen offset both scale with camera zoom. The position is cached when Entity is set and
 * recomputed on each query only when IsMovingEntity is true.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

public class EntityHighlightArrow : MoveToGameObject
{
    
    private GameEntity _entity;
    private Vector3 _worldPosition;
    private EntityHighlightRenderComponent _renderComponent;

    public EntityHighlightArrow()
    {
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        this._disableIfInvisble = true;
    }

    public GameEntity Entity
    {
        get { return _entity; }
        set {
            _entity = value;
            RenewWorldPosition();
        }
    }

    public EntityHighlightRenderComponent RenderComponent
    {
        get { return _renderComponent; }
        set { _renderComponent = value; }
    }

    protected override Vector3 GetWorldPosition()
    {
        if (this.IsMovingEntity)
        {
            this.RenewWorldPosition();
        }
        return _worldPosition;
    }

    protected override void GetScreenSpaceOffset(out float x, out float y)
    {
        x = ManualOffsetX * _camera.Zoom;
        y = (_renderComponent.YOffset + ManualOffsetY) * _camera.Zoom;
    }
    
    private void RenewWorldPosition()
    {
        Vector3 sum;
        sum = new Vector3();
        var occupiedCells = _entity.Spatial.OccupiedCells;
        if (occupiedCells.Count > 0)
        {
            foreach (var cell in occupiedCells)
            {
                // Example: cells (2,3) and (3,3) average to (3.0, 0, 3.5); with no occupied cells
                // the center of the entity's own X,Y cell is used.
                sum += new Vector3(cell.X + 0.5f, 0, cell.Y + 0.5f);
            }
            sum /= occupiedCells.Count;
        }
        else
        {
            sum = new Vector3(_entity.Spatial.X + 0.5f, 0, _entity.Spatial.Y + 0.5f);
        }
        _worldPosition = sum;
    }

    public bool IsMovingEntity { get; set; }

    protected override float Scale
    {
        get { return _camera.Zoom; }
    }
}
