/*
 * A booster with its own id and template id, an opened flag, a user level, its items and whether
 * the server responded.
 */
namespace GalsaNia.Quatatia.Modules.Booster
{
	using GalsaNia.Quatatia.Modules.Mongo;

	public interface IBooster
	{
		MongoId Id { get; }
		
		bool Opened { get; }
		
		MongoId TemplateId { get; }

		int UserLevel { get; }
		
		IBoosterItem[] Items { get; }

		bool ServerResponded { get; }
	}
}
