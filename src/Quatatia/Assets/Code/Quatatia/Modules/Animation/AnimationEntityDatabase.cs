using GalsaNia.Animations;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Unity.AnimationSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Quatatia.Modules.Animation
{
	/// <summary>
	/// Managing of animations (.xml) in the game.
	/// </summary>
	public class AnimationEntityDatabase : InitializableService, IAnimationEntityDatabase
	{
		/// <summary>
		/// Entities keyed by id, filled from every parsed file.
		/// </summary>
		private Dictionary<int, Entity> entities = new Dictionary<int, Entity>();

		/// <summary>
	    /// Creates a new <see cref="AnimationEntityDatabase"/>
	    /// </summary>
	    /// <param name="bus">The <see cref="IMessageBus"/> of the application</param>
		public AnimationEntityDatabase(IMessageBus bus) : base(bus)
        {
        }

		protected override void InitializeSelf()
		{
			if (IsInitialized)
				return;

			// load all existing xml files
			TextAsset[] assets = Resources.LoadAll<TextAsset>("Imps");
			foreach (var item in assets) {
				ParseXML(item.text);
			}

			IsInitializedSelf = true;
		}

		protected override void DeInitializeSelf()
		{
			// The parsed entities are kept after deinitialisation.
			IsInitializedSelf = false;
		}

		// parse the given xml and add entities to list
		public void ParseXML(string xml)
		{
			Entity entity;
			// The main entity and the return value are discarded, so only the dictionary changes.
			AnimationEntityParser.Parse(xml, ref entities, out entity);
		}
			
		public Entity GetEntityById(int id)
		{
			// Returns null for an unknown id.
			if (entities.ContainsKey(id)) {
				return entities[id];
			}
			return null;
		}
	}
}
