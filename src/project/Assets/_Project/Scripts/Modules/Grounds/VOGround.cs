/*
 * Value objects for grounds: a placed ground reports its ground_id as its template id, and the
 * ground template adds nothing to the park-object template.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects;
using System;

namespace GalsaNia.Quatatia.Modules.Grounds
{
	public class VOGround : VOParkObject
	{
		public MongoId ground_id { get; set; }

		public override string TemplateId
		{
			get { return ground_id; }
		}
	}

	[Serializable]
	public class VOGroundTemplate : VOParkObjectTemplate
	{
	}
}
