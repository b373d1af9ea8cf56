/*
 * A dialogue identified by id with a settable read flag.
 */
namespace GalsaNia.Quatatia.Modules.Dialogues
{
	using GalsaNia.Quatatia.Modules.Mongo;

	public interface IDialogue 
	{
		MongoId Id { get; }

		bool read { get; set; }
	}
}
