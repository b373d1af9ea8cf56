/*
 * Loads scatter object definitions from a serialized graph, in the same way as the fence part
 * loader but with an integer rate. GetAllScatterObjectsForType turns the definitions of one type
 * into a cumulative weight table, in which each key is the running total of rates up to and
 * including that entry. The scatter factory draws a random number below the last key and picks the
 * first entry whose key is greater, so each definition is chosen in proportion to its rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using GalsaNia.Core.Game;
using GalsaNia.Core.Resources;

namespace GalsaNia.Scripts.Rendering
{
public class ScatterObjectDefinitionsRepository : IGraphLoader
{
    private List<ScatterObjectDefinition> _scatterObjects = new List<ScatterObjectDefinition>();

    public ScatterObjectDefinitionsRepository()
        {

        }

        /// <summary>
        /// Example: rates 5, 3 and 2 give keys 5, 8 and 10. Two entries that reach the same running
        /// total, as a zero rate after any earlier entry does, make Dictionary.Add throw
        /// ArgumentException. An unknown type gives an empty dictionary.
        /// </summary>
        public Dictionary<int, ScatterObjectDefinition> GetAllScatterObjectsForType(string type)
        {
            Dictionary<int, ScatterObjectDefinition> allObjects = new Dictionary<int, ScatterObjectDefinition>();
            int objectWeight = 0;
            foreach (ScatterObjectDefinition e in _scatterObjects.Where(e => e.Type == type))
            {
                allObjects.Add(e.Rate + objectWeight, e); objectWeight += e.Rate;
            }
            return allObjects;
        }

        public void Load(IGraphSerializer element)
        {
            foreach (IGraphSerializer scatter in element.GetChildNodes("scatterobject"))
            {
                this.LoadElement(scatter);
            }
            return;
        }

        private void LoadElement(IGraphSerializer scatter)
        {
            ScatterObjectDefinition def = new ScatterObjectDefinition();
            def.Type = scatter.GetAttribute("type", String.Empty);
            def.Skin = scatter.GetAttribute("skin", String.Empty);
            // The rate is required; int.Parse throws if it is not an integer, and the exception
            // leaves Load.
            def.Rate = int.Parse(scatter.GetAttribute("rate", String.Empty));
            def.Occupation = LoadOccupation(scatter.GetChildNode("occupation"));
            _scatterObjects.Add(def);
        }

        private CellSet LoadOccupation(IGraphSerializer def)
        {
            var occ = new CellSet();
            foreach (IGraphSerializer cd in def.GetChildNodes("cell"))
            {
                int x = int.Parse(cd.GetAttribute("x", String.Empty));
                int y = int.Parse(cd.GetAttribute("y", String.Empty));
                occ.Add(x, y, 1, 1, 0, 1);
            }
            return occ;
        }
    }

    /// <summary>
    /// Skin is also the visual key and object name used when an object is placed.
    /// </summary>
    public class ScatterObjectDefinition
    {
        public string Type;
        public string Skin;
        public int Rate;
        public CellSet Occupation;
    }
}
