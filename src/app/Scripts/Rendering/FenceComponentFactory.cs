/*
 * Builds an enclosure's fence as Unity GameObjects: one static container named after the component
 * ref, holding one child per fence section. The tile outline comes from the entity's first
 * BorderModule if it has one, otherwise from a chunk built from its occupied cells. Tip and corner
 * sections are placed first, then straight edges, each placed at the first tile of its run. Each
 * placed section removes the tiles it covers from the shared chunk, which moves every repeated
 * scan forward until nothing more can be placed.
 */
using UnityEngine;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Enclosures.Rendering;
using GalsaNia.Quatatia.Park;
using System.Linq;

namespace GalsaNia.Scripts.Rendering
{
    /// <summary>
    /// Registered as a component factory; the base class supplies CreateVisualObject, which loads
    /// the mesh for each section.
    /// </summary>
    public class FenceComponentFactory : AbstractComponentFactory
    {
        /// <summary>
        /// Resolved once in the constructor, so the factory keeps whatever repository the
        /// ServiceLocator returned when it was built.
        /// </summary>
        private FenceDefinitionsRepository _fenceRepo;

        public FenceComponentFactory(IVisualElementFactory factory) : base(factory)
        {
            _fenceRepo = ServiceLocator.Instance.GetService<FenceDefinitionsRepository>();
        }

        public override void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentRef componentref)
        {
            this.BuildFence(gameObject, entity, componentref);
        }

        private void BuildFence(GameObject gameObject, GameEntity entity, GameObjectComponentRef componentref)
        {
            // Container for all sections of this component; the sections themselves are placed in
            // world space below.
            GameObject fence = new GameObject(componentref.id);
            fence.transform.parent = gameObject.transform;
            fence.isStatic = true;
            fence.transform.localPosition = Vector3.zero;

            // Only the first BorderModule is used; FirstOrDefault yields null when the entity has
            // none.
            BorderModule module = entity.GetModules<BorderModule>().FirstOrDefault();
            TileChunk chunk;
            if (module != null)
            {
                chunk = module.GetChunk();
            }
            else
            {
                chunk = TileChunk.buildFromSet(entity.Spatial.OccupiedCells);
            }

            // With no chunk the empty container is left in place and no sections are built.
            if (chunk == null)
                return;

            chunk.removeAll(0);

            // After a successful placement the foreach is left at once, because that placement
            // removed tiles from the chunk, and the scan starts again from the first tile; the
            // loop ends after a full pass places nothing.
            bool found_tip = true;
            // sections for tip and corner-tiles
            while (found_tip)
            {
                found_tip = false;
                foreach (Tile tile in chunk.tiles)
                {
                    if (tile.isTip() || tile.isCorner())
                    {
                        // A tile whose type has no corner mapping returns false, stays in the
                        // chunk and is skipped on every later pass.
                        found_tip = createTipOrCorner(entity, fence, componentref, tile, chunk);
                        if(found_tip)
                            break;
                    }
                }
            }

            // Edges are placed only from a run's starting tile, so one section's occupation can
            // consume several tiles of the same run; the loop ends when a pass finds no remaining
            // start.
            bool found = true;
            while (found)
            {
                found = false;
                foreach (Tile tile in chunk.tiles)
                {
                    if (tile.isEdge())
                    {
                        if (isEdgeStart(tile, chunk))
                        {
                            createEdge(entity, fence, componentref, tile, chunk); found = true;
                            break;
                        }
                    }
                }
            }
        }

        private void createEdge(GameEntity entity, GameObject gameObject, GameObjectComponentRef componentRef, Tile tile, TileChunk chunk)
        {
            // Types 2, 4, 8 and 1 map to the four edge directions; any other type places nothing.
            if (tile.type == 2) createFenceSection(entity, gameObject, componentRef, "edge_ne", tile.x, tile.y, chunk);
            else if (tile.type == 4) createFenceSection(entity, gameObject, componentRef, "edge_se", tile.x, tile.y, chunk);
            else if (tile.type == 8) createFenceSection(entity, gameObject, componentRef, "edge_sw", tile.x, tile.y, chunk);
            else if (tile.type == 1) createFenceSection(entity, gameObject, componentRef, "edge_nw", tile.x, tile.y, chunk);
        }

        /// <summary>
        /// A tile starts a run when the tile before it on its axis is missing: types 2 and 8 look
        /// at x-1, types 4 and 1 at y-1. Example: type-2 tiles at (3,5), (4,5), (5,5) give only
        /// (3,5) as a start, since (2,5) is absent.
        /// </summary>
        private bool isEdgeStart(Tile tile, TileChunk chunk)
        {
            //check for edge begin
            if(tile.type == 2) return chunk.getTile(tile.x - 1, tile.y) == null;
            else if(tile.type == 4) return chunk.getTile(tile.x, tile.y - 1) == null;
            else if(tile.type == 8) return chunk.getTile(tile.x - 1, tile.y) == null;
            else if(tile.type == 1) return chunk.getTile(tile.x, tile.y - 1) == null;
            else return false;
        }


        /// <summary>
        /// Returns whether a section was placed; the eight listed types map to outer or inner
        /// corners, and anything else is logged and reported as false.
        /// </summary>
        private bool createTipOrCorner(GameEntity entity, GameObject gameObject, GameObjectComponentRef componentRef, Tile tile, TileChunk chunk)
        {
            if (tile.type == 3) return createFenceSection(entity, gameObject, componentRef, "outer_corner_n", tile.x, tile.y, chunk);
            else if (tile.type == 6) return createFenceSection(entity, gameObject, componentRef, "outer_corner_e", tile.x, tile.y, chunk);
            else if (tile.type == 9) return createFenceSection(entity, gameObject, componentRef, "outer_corner_w", tile.x, tile.y, chunk);
            else if (tile.type == 12) return createFenceSection(entity, gameObject, componentRef, "outer_corner_s", tile.x, tile.y, chunk);
            else if (tile.type == 16) return createFenceSection(entity, gameObject, componentRef, "inner_corner_s", tile.x, tile.y, chunk);
            else if (tile.type == 32) return createFenceSection(entity, gameObject, componentRef, "inner_corner_w", tile.x, tile.y, chunk);
            else if (tile.type == 128) return createFenceSection(entity, gameObject, componentRef, "inner_corner_e", tile.x, tile.y, chunk);
            else if (tile.type == 64) return createFenceSection(entity, gameObject, componentRef, "inner_corner_n", tile.x, tile.y, chunk);
            else
            {
                MonoBehaviour.print("invalid tile type " + tile.type + ", couldn't be placed");
                return false;
            }
        }

        /// <summary>
        /// Creates one section child and removes the tiles it covers from the chunk; it returns
        /// true even when no definition is found.
        /// </summary>
        private bool createFenceSection(GameEntity entity, GameObject gameObject, GameObjectComponentRef componentRef, string sectionName, int posX, int posY, TileChunk chunk)
        {
            GameObject fenceSection = new GameObject(sectionName);
            fenceSection.transform.parent = gameObject.transform;
            // World position comes straight from tile coordinates, not from an offset relative to
            // the container.
            fenceSection.transform.position = new Vector3(posX, 0, posY);
            fenceSection.isStatic = true;

            // The visual key joins skin and section name, e.g. skin "wood" with "edge_ne" gives
            // "wood.edge_ne".
            CreateVisualObject(fenceSection, componentRef, entity, componentRef.skin + "." + sectionName);

            // Null when no definition matches both the section name and the skin.
            FencePartDefinition def = _fenceRepo.GetFencePartDef(sectionName, componentRef.skin);

            if (def != null)
            {
                foreach (Cell cell in def.Occupation)
                {
                    // Occupation cells are offsets from the section's tile: cells (0,0) and (1,0)
                    // placed at (4,7) remove (4,7) and (5,7).
                    chunk.removeTile(posX + cell.X, posY + cell.Y);
                }
            }
            else
            {
                // Without a definition only the section's own tile is consumed.
                chunk.removeTile(posX, posY);
            }

            return true;
        }
    }
}
