/*
 * Payment request that extends an enclosure. It raises the enclosure's space by a configured
 * constant, counts the extension, rebuilds barricades and action spots, and announces the change
 * on the message bus. When the enclosure holds animals, a floating note appears if the added space
 * lets more of them fit. Its transfer data carries the enclosure id, its serialized cells and its
 * origin cell.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Statistics;
using UnityEngine;
using Assets.Quatatia.Modules.Enclosures.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Enclosures.Extensions
{
	public class ExtendEnclosureRequest : BasePaymentRequest<ExtendEnclosureRequest>
	{
		private EnclosureDataProvider _enclosure;
		private Cell _extensionCell;
		public ExtendEnclosureRequest(EnclosureDataProvider enclosure, IBasePrice price, Cell extensionCell) : base(price)
		{
			_enclosure = enclosure;
			_extensionCell = extensionCell;
		}

		public override string CommandName => "extendEnclosure";

		protected override void ExecuteCommand()
		{
			// The base step runs before any enclosure data changes.
			base.ExecuteCommand();
			
			var oldSpace = _enclosure.Data.Space;

			// Space grows by the game constant enclosure_extension_space_added, cast to int.
			_enclosure.Data.Space += (int) ServiceLocator.Instance.GetService<IGameConstants>().GetNumber("enclosure_extension_space_added");
			_enclosure.Data.Extensions += 1;

			var enclosureContainer = _enclosure.Owner.GetModule<EnclosureContainerModule>();
			if (enclosureContainer.ContainsAnimals) {
				// Capacity is judged by the needed space of the first contained animal only.
				var animalData = enclosureContainer.GetContainedObjectsByModule<AnimalDataProvider>().First().GetModule<AnimalDataProvider>();
			
				// Example: with needed space 10 and space growing from 25 to 35, capacity goes
				// from 2 to 3, so the note is shown.
				var oldCapacity = Mathf.Floor((float) (oldSpace / animalData.Template.NeededSpace));
				var newCapacity = Mathf.Floor((float) (_enclosure.Data.Space / animalData.Template.NeededSpace));
			
				if (oldCapacity < newCapacity) {
					AbstractCommand._messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("scrolling_enclosure_space_increased"),
					Color.white, _extensionCell, Vector2.zero, IconUtils.GetIcon("icon_category_animal")));
				}
			}
			// Barricades and the navigation region are rebuilt from the current occupied cells
			// before action spots are refreshed.
			_enclosure.Owner.GetModule<EnclosureStageModule>().Reset();
			_enclosure.Owner.GetModule<Enclosures.ActionSpots.EnclosureActionSpotProviderModule>().Refresh();

			AbstractCommand._messageBus.Publish(new EnclosureExtendedMessage(this, enclosureContainer));

			// Statistics
			AbstractCommand._statistics.IncrementStat("enclosure_extensions_used", 1);
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			base.AddTransferData(data);
			data.Add("instance_id", _enclosure.Id);
			data.Add("cells", _enclosure.Serialize());
			data.Add("cell_x", _enclosure.Owner.Spatial.Cell.X);
			data.Add("cell_y", _enclosure.Owner.Spatial.Cell.Y);
		}
	}
}
