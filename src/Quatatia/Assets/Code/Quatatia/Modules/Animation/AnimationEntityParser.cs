/*
 * Reads entity nodes and their property children into Entity objects and merges them into a
 * caller-owned dictionary keyed by entity id. The string overload only wraps the text in an
 * XmlHelper. The first entity of type "actor" becomes mainEntity, and a second actor makes Parse
 * return false.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using GalsaNia.Animations;
using GalsaNia.Unity.AnimationSystem;

namespace Assets.Quatatia.Modules.Animation
{
	/// <summary>
	/// Parser for animations (.xml).
	/// </summary>
	public static class AnimationEntityParser
	{
		public static bool Parse(string xmlData, ref Dictionary<int, Entity> entities, out Entity mainEntity)
		{
			XmlHelper xml = new XmlHelper();
			xml.FromString(xmlData);
			return Parse(xml, ref entities, out mainEntity);
		}

		public static bool Parse(XmlHelper doc, ref Dictionary<int, Entity> entities, out Entity mainEntity)
		{
			// Sets the thread culture to en-US and leaves it set after returning.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-Us");

			// parse entities
			mainEntity = null;
			XmlHelper[] xmlEntities = doc.GetChildNodes("entity");
			foreach (XmlHelper n_Ent in xmlEntities) {
				Entity entity = new Entity();
				// int.Parse throws FormatException if the id attribute does not read as an
				// integer.
				entity.Id = int.Parse(n_Ent.GetAttribute("id", string.Empty));
				entity.SystemName = n_Ent.GetAttribute("systemname", string.Empty);
				entity.Type = n_Ent.GetAttribute("type", string.Empty);

				// parse entity properties
				List<Property> properties = new List<Property>();
				XmlHelper[] n_Properties = n_Ent.GetChildNodes("property");
				foreach (XmlHelper n_Property in n_Properties) {
					Property p = new Property();
					p.Name = n_Property.GetAttribute("key", string.Empty);
					p.Value = n_Property.GetAttribute("value", string.Empty);
					p.Type = n_Property.GetAttribute("type", string.Empty);
					properties.Add(p);
				}
				entity.Properties = properties.ToArray();

				// add to double listed types
				if (entities.ContainsKey(entity.Id) && entity.SystemName != entities[entity.Id].SystemName) {
					// An id already held under a different SystemName keeps its first entity; one
					// with the same SystemName is replaced.
					continue;
				}
				entities[entity.Id] = entity;

				// check if master entity
				if (entity.Type == "actor") {
					if (mainEntity != null) {
						// Entities before this point stay added, including this second actor.
						// Example: actor 1, entity 2, actor 3, entity 4 leaves ids 1 to 3 added, 4
						// unparsed, and mainEntity as entity 1.
						return false;
					}
					mainEntity = entity;
				}
			}
			return true;
		}
	}
}
