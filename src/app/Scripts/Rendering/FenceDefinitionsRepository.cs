/*
 * Keeps fence part definitions read from a serialized graph. Load takes every "fencepart" child
 * node, reading its type and skin attributes and an occupation list of cell offsets.
 * GetFencePartDef searches linearly and returns the first definition, in load order, whose type
 * and skin both match, or null. Definitions from repeated Load calls accumulate; nothing is
 * replaced or removed.
 */
using System;
using System.Collections.Generic;

using GalsaNia.Core.Game;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Enclosures.Rendering
{
    public class FenceDefinitionsRepository :IGraphLoader
    {
        private List<FencePartDefinition> _fenceParts = new List<FencePartDefinition>();

        public FenceDefinitionsRepository()
        {

        }

        public FencePartDefinition GetFencePartDef(string type, string skin)
        {
            foreach (FencePartDefinition def in _fenceParts)
            {
                if (def.Type == type && def.Skin == skin)
                    return def;
            }

            return null;
        }

        /// <summary>
        /// Can be called more than once; each call appends to the same list, so an earlier
        /// duplicate type/skin pair shadows a later one.
        /// </summary>
        public void Load(IGraphSerializer element)
        {
            foreach (IGraphSerializer fence in element.GetChildNodes("fencepart"))
            {
                this.LoadElement(fence);
            }
            return;
        }

        private void LoadElement(IGraphSerializer fence)
        {
            FencePartDefinition def = new FencePartDefinition();
            // Type is compared with section names such as "edge_ne" by the fence factory.
            def.Type = fence.GetAttribute("type", String.Empty);
            def.Skin = fence.GetAttribute("skin", String.Empty);
            def.Occupation = LoadOccupation(fence.GetChildNode("occupation"));
            _fenceParts.Add(def);
        }

        private CellSet LoadOccupation(IGraphSerializer def)
        {
            var occ = new CellSet();
            foreach (IGraphSerializer cd in def.GetChildNodes("cell"))
            {
                // int.Parse throws on text that is not an integer; the exception leaves Load, and
                // parts already added stay in the list.
                int x = int.Parse(cd.GetAttribute("x", String.Empty));
                int y = int.Parse(cd.GetAttribute("y", String.Empty));
                occ.Add(x, y, 1, 1, 0, 1);
            }
            return occ;
        }
    }

    /// <summary>
    /// Plain data; Occupation holds cell offsets relative to the tile where the part is placed.
    /// </summary>
    public class FencePartDefinition
    {
        public string Type;
        public string Skin;
        public CellSet Occupation;
    }

}
