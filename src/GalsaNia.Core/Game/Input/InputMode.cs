using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input
{
    /// <summary>
    /// Base of the input modes: keeps the cell under the pointer and whether the pointer is down; Cancel and
    /// Commit run the mode's own part and then its CleanUp.
    /// </summary>
    public abstract class InputMode : IInputMode
    {
        protected Cell _currentCell;
        protected bool _down;

        public virtual bool ShouldScrollAtBorder
        {
            get { return false; }
        }

        public virtual bool IsHotZone(Cell cell)
        {
            return true;
        }

        public abstract void Start();

        public void Cancel()
        {
            CancelInternal();
            CleanUp();
        }

        public void Commit()
        {
            CommitInternal();
            CleanUp();
        }

        protected abstract void CancelInternal();

        protected abstract void CommitInternal();

        protected abstract void CleanUp();

        public virtual void OnClicked(Cell cell)
        {
            SetCurrentCell(cell);
        }

        public void SetCurrentCell(Cell cell)
        {
            bool changed = cell != _currentCell;
            _currentCell = cell;
            OnCurrentCellSet(cell, changed);
        }

        /// <summary>Called with every cell the pointer is over; changed tells whether it differs from the last one.</summary>
        protected virtual void OnCurrentCellSet(Cell cell, bool changed)
        {
        }

        public virtual void SetDown(bool down, Cell cell, GameEntity entity)
        {
            _down = down;
            if (cell != null)
            {
                SetCurrentCell(cell);
            }
        }

        public virtual void OnEntitySelected(GameEntity entity)
        {
        }

        public virtual void OnEntityHeldDown(GameEntity entity)
        {
        }
    }
}
