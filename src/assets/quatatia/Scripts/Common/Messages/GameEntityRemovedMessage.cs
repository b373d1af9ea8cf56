/*
 * An entity message that also carries the entity's park object template and, when supplied, a user
 * product; UserProduct is null if the caller leaves it out.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameEntityRemovedMessage : GameEntityMessage
	{
		public GameEntityRemovedMessage(object sender, GameEntity ge, VOParkObjectTemplate template, IUserProduct userProduct = null)
		   : base(sender, ge)
		{
			Template = template;
			UserProduct = userProduct;
		}

		public VOParkObjectTemplate Template { get; private set; }

		public IUserProduct UserProduct { get; private set; }
	}
}
