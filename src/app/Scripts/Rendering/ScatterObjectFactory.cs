/*
 * Scatters decorative objects over an entity's interior. The object count is the summed area of
 * the occupied cells' largest rectangles, divided by _spread, plus one. Definitions of type "all"
 * are chosen with weighted randomness. Free cells are the border module's inner cells, or the
 * occupied cells minus the inner rim. Each object is put on a random cell where its footprint,
 * with a margin, fits the free set. Its cells are then removed from that set, so later objects
 * cannot overlap it; an object that finds no fit is dropped.
 */
using UnityEngine;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Util;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Enclosures.Rendering;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Scripts.Rendering
{

    
    public class ScatterObjectFactory : AbstractComponentFactory
{
    private ScatterObjectDefinitionsRepository _scatterRepo;
    /// <summary>
    /// Cells of area per object: an area of 95 gives 95 / 30 = 3 by integer division, plus one, so
    /// 4 objects.
    /// </summary>
    private int _spread = 30;

    public ScatterObjectFactory(IVisualElementFactory factory) : base(factory)
        {
            _scatterRepo = ServiceLocator.Instance.GetService<ScatterObjectDefinitionsRepository>();
        }

        public override void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentRef componentref)
        {
            int totalArea = 0;
            foreach (Rectangle2D rect in entity.Spatial.OccupiedCells.GetLargestRectangles())
            {
                totalArea += rect.Area;
            }
            List<ScatterObjectDefinition> scatterObjects = CreateListOfRandomObjects((totalArea / _spread) + 1);

            GameObject scatterObject = new GameObject("scatterObjects");
            scatterObject.transform.parent = gameObject.transform;
            scatterObject.transform.localPosition = Vector3.zero;
            scatterObject.isStatic = true;

            CellSet cells;

            if (entity.HasModule<BorderModule>())
            {
                BorderModule module = entity.GetModules<BorderModule>().FirstOrDefault();
                // Copied so that removing placed cells never changes the module's own set.
                cells = CopyCellSet(module.InnerCells);
            }
            else
            {
                cells = CopyCellSet(entity.Spatial.OccupiedCells);
                foreach (Cell rimCell in entity.Spatial.OccupiedCells.GetInnerRimCells())
                {
                    cells.Remove(rimCell);
                }
            }

                // cells is shared by all iterations; each successful placement shrinks it before
                // the next definition is tried.
                foreach (ScatterObjectDefinition def in scatterObjects)
            {
                Vector3 pos = FindFreeRandomPosition(ref cells, def);
                // Vector3.zero is the not-found result of FindFreeRandomPosition, so that
                // definition is skipped.
                if(pos == Vector3.zero)
                    continue;
                CreateScatterObject(scatterObject, entity, componentref, pos, def.Skin);
            }
        }

    /// <summary>
    /// Creates one static child using the skin as name and visual key. It then turns the child's
    /// GameObjectOffset by a random quarter turn. The integer Random.Range excludes its upper
    /// bound, so the angle is 0, 90 or 180 degrees. A missing GameObjectOffset makes
    /// GetComponentInChildren return null and the rotation line throw.
    /// </summary>
    private void CreateScatterObject(GameObject gameObject, GameEntity entity, GameObjectComponentRef componentRef, Vector3 pos, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = gameObject.transform;
        child.transform.position = pos;
        child.isStatic = true;

        CreateVisualObject(child, componentRef, entity, name);
        child.GetComponentInChildren<GameObjectOffset>().transform.localRotation = Quaternion.Euler(new Vector3(0, Random.Range(0, 3) * 90, 0));
    }

        /// <summary>
        /// Adds every "all" definition once, then fills any remaining count with weighted picks.
        /// When objectCount is no larger than the number of definitions, the list still holds all
        /// of them. With no definitions, Enumerable.Last throws InvalidOperationException.
        /// </summary>
        private List<ScatterObjectDefinition> CreateListOfRandomObjects(int objectCount)
        {
            List<ScatterObjectDefinition> returnValue = new List<ScatterObjectDefinition>();
            Dictionary<int, ScatterObjectDefinition> allDef = _scatterRepo.GetAllScatterObjectsForType("all");
            int maxRate = allDef.Last().Key;

            foreach (ScatterObjectDefinition def in allDef.Values)
            {
                returnValue.Add(def);
            }
            
            objectCount -= returnValue.Count;

            for (int i = 0; i < objectCount; i++)
            {
                // Example with keys 5, 8 and 10: maxRate is 10, rand lies in 0..9, and rand 6
                // picks the entry keyed 8, the first key greater than 6.
                int rand = Random.Range(0, maxRate);
                int closestRate = int.MaxValue;
                foreach (int rate in allDef.Keys)
                {
                    if (rand < rate)
                    {
                        returnValue.Add(allDef[rate]); break;
                    }
                    else if (rate == maxRate)
                    {
                        returnValue.Add(allDef[rate]); break;
                    }
                    closestRate = rate;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// The fit test uses the occupation shifted by (1,1) plus the cells bordering the unshifted
        /// occupation, all taken relative to the candidate cell. Only the unshifted occupation is
        /// then removed from the free set, so the margin cells stay free for later objects.
        /// </summary>
        private Vector3 FindFreeRandomPosition(ref CellSet cells, ScatterObjectDefinition def)
        {
            CellSet expanded = CopyCellSet(def.Occupation, Cell.GetCell(1, 1, 0));
            foreach (Cell cell in def.Occupation.GetBorderingCells())
            {
                expanded.Add(cell);
            }

            // Candidates are tried in the random order given by Randomized, so repeated runs place
            // objects differently.
            foreach (Cell c in cells.Randomized())
            {
                bool space = true;
                foreach (Cell occupationCell in expanded)
                {
                    if (!cells.Contains(Cell.GetCell(c.X + occupationCell.X, c.Y + occupationCell.Y, 0)))
                    {
                        space = false;
                        break;
                    }
                }

                if (space)
                {
                    foreach (Cell newOccupiedCell in def.Occupation)
                    {
                        cells.Remove(Cell.GetCell(c.X + newOccupiedCell.X, c.Y + newOccupiedCell.Y, 0));
                    }
                    return new Vector3(c.X, 0, c.Y);
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Returns a new set holding each cell moved by offset; with no offset it is a plain copy.
        /// </summary>
        private CellSet CopyCellSet(CellSet orig, Cell offset = null)
        {
            if(offset == null )
            {
                offset = Cell.GetCell(0, 0, 0);
            }
            CellSet cells = new CellSet();
            foreach (Cell cell in orig)
            {
                cells.Add(Cell.GetCell(cell.X + offset.X, cell.Y + offset.Y, cell.Z + offset.Z));
            }
            return cells;
        }
    }
}
