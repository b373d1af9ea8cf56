/*
 * Serializable description of one park extension: its price, level, size in cells, grid position,
 * a list of previous extension ids and two unlock flags, each mapped to a snake_case JSON name.
 * The id and _id properties read and write the same backing field. Only _id takes part in JSON,
 * because id is marked JsonIgnore.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Extension.Scripts;

namespace GalsaNia.Quatatia.Modules.Extension {
	[Serializable]
	public class VOParkExtension : IParkExtension {

        #region _id
        /// <summary>
        /// Backing field for both id and _id, so setting either one changes the other.
        /// </summary>
        MongoId __id;

        /// <summary>
        /// JsonIgnore keeps this alias out of JSON, so the value is written once, under _id.
        /// </summary>
        [JsonIgnore]
        public MongoId id
        {
            get { return __id; }
            set { __id = value; }
        }

        public MongoId _id
        {
            get { return __id; }
            set { __id = value; }
        }
        #endregion
        
        [JsonProperty("price")]
		public IBasePrice Price { get; set; }
		
		[JsonProperty("level")]
		public int Level { get; set; }
		
		[JsonProperty("width")]
		public int Width { get; set; }
		
		[JsonProperty("height")]
		public int Height { get; set; }
		
		[JsonProperty("prev_extensions")]
		public List<String> PrevExtensions { get; set; }
		
		/// <summary>
		/// CellX, CellY and CellZ give the grid position. UnlockParkExtensionAction adds half of
		/// Width and Height to CellX and CellY to find the focus cell.
		/// </summary>
		[JsonProperty("cell_x")]
		public int CellX { get; set; }
		
		[JsonProperty("cell_y")]
		public int CellY { get; set; }
		
		[JsonProperty("cell_z")]
		public int CellZ { get; set; }
        
        [JsonProperty("initially_unlocked")]
        public Boolean InitiallyUnlocked { get; set; }
        
        [JsonProperty("unlocked_by_action")]
		public Boolean UnlockedByAction { get; set; }

	}
}
