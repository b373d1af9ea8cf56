/*
 * Holds the player's avatar and turns shop product templates into equipment. Templates whose JSON
 * carries "avatar_info" are wrapped in a VOEquipmentTemplate, and Equipment and GetEquipment
 * filter the product manager's templates down to those. Unlocking buys one unit through the shop
 * and announces it on the bus. The avatar arrives with UserDataReceivedMessage, and Load reads
 * per-group skin prefab names.
 */
namespace GalsaNia.Quatatia.Modules.Avatar
{
	using System.Collections.Generic;
	using GalsaNia.Core.Application;
	using GalsaNia.Core.Messages;
	using GalsaNia.Core.Resources;
	using GalsaNia.Quatatia.Modules.Avatar.Commands;
	using GalsaNia.Quatatia.Modules.Items.Products;
	using GalsaNia.Quatatia.Modules.Items.Products.Shop;
	using GalsaNia.Quatatia.Modules.Shop;
	using GalsaNia.Quatatia.User.Messages;
	using GalsaNia.Quatatia.ValueObjects.ExtensionData;
	using Newtonsoft.Json.Linq;
	using UnityEngine;

	public class AvatarManager : InitializableService, IAvatarManager, IProductTemplateExtender, IGraphLoader
	{
		public AvatarManager(IMessageBus messageBus, IProductManager products, IShopManager shop)
			: base(messageBus)
		{
			_products = products;
			_products.RegisterProductInfoHandler (this);
			_shop = shop;
		}

		/// <summary>
		/// Stays null until a UserDataReceivedMessage arrives after InitializeSelf subscribes, so
		/// earlier reads of Avatar return null.
		/// </summary>
		private VOAvatar _avatar;
		/// <summary>
		/// Keyed by each equipment node's "name" attribute, which GetEquipmentDefinition matches
		/// against a template's GroupId.
		/// </summary>
		private readonly Dictionary<string, EquipmentDefinition> _equipmentDefs = new Dictionary<string, EquipmentDefinition>();
		private IProductManager _products;
		private IShopManager _shop;

		public VOAvatar Avatar
		{
			get { return _avatar; }
		}

		public IEnumerable<IEquipmentTemplate> Equipment
		{
			get
			{
				IEquipmentTemplate tpl;

				// The template list is scanned again on every enumeration, and templates without
				// equipment data are skipped.
				foreach (var template in _products.GetTemplates())
				{
					var hasData = template.HasExtensionData(out tpl);

					if (hasData)
					{
						yield return tpl;
					}
				}
			}
		}

		/// <summary>
		/// Linear scan by product template id; returns null for an unknown id or for a product that
		/// is not equipment.
		/// </summary>
		public IEquipmentTemplate GetEquipment(string id)
		{
			IEquipmentTemplate tpl;

			foreach (var template in _products.GetTemplates())
			{
				var hasData = template.HasExtensionData(out tpl);

				if (hasData && template.Id == id)
					return tpl;
			}

			return null;
		}

		public bool HasEquipmentUnlocked(string equipmentId)
		{
			return _products.GetWarehouse().GetProductCount(equipmentId) > 0;
		}

		public void UnlockEquipment(IEquipmentTemplate equipment)
		{
			// Buys exactly one unit, and publishes the message only from the shop's callback, so
			// AvatarWindow applies the color only after that.
			_shop.BuyItem(equipment.ProductTemplate.GetExtensionData<ProductShopInfo>(), 1, null, cmd => {
				_bus.Publish(new EquipmentUnlockedMessage(this, equipment));
			});
		}

		public void SaveChanges()
		{
			var cmd = new ChangeAvatarCommand();

			cmd.Execute();
		}

		protected override void InitializeSelf()
		{
			this.IsInitializedSelf = true;

			AddSubscribtionForCleanup(_bus.Subscribe<UserDataReceivedMessage>(this.OnUserReceived));
		}

		private void OnUserReceived(UserDataReceivedMessage obj)
		{
			_avatar = obj.UserData.Avatar;
		}

		protected override void DeInitializeSelf()
		{
		}

		public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
		{
			if (data["avatar_info"] != null)
			{
				return new VOEquipmentTemplate
				{
					ProductTemplate = template,
					Type = data["avatar_info"]["equipment_type"].ToObject<EquipmentType>(),
					BackendColor = data["avatar_info"]["color"].ToObject<Dictionary<string, int>>(),
					GroupId = data["avatar_info"]["equipment_group_id"].ToString()
				};
			}

			return null;
		}

		public IUserProductExtension GetExtensionData(IUserProduct product, JToken data)
		{
			return null;
		}


		public IUserProductExtension GetExtensionData(IUserProduct product, IProductTemplate template)
		{
			return null;
		}

		public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
		{
		}

		public void Load(IGraphSerializer element)
		{
			foreach (IGraphSerializer node in element.GetChildNodes("equipment"))
			{
				var id = node.GetAttribute("name", string.Empty);

				// When names repeat, the first node wins and later ones are ignored. Missing
				// attributes become empty strings.
				if (!_equipmentDefs.ContainsKey(id))
					_equipmentDefs.Add(id, new EquipmentDefinition
					{
						FemaleSkin = node.GetAttribute("femaleskin", string.Empty),
						MaleSkin = node.GetAttribute("maleskin", string.Empty),
						ResourcePack = node.GetAttribute("resourcepack", string.Empty)
					});
			}
		}

		public EquipmentDefinition GetEquipmentDefinition(string id)
		{
			// Throws NullReferenceException when id is not equipment, and KeyNotFoundException
			// when its GroupId has no loaded definition.
			var equipment = this.GetEquipment(id);
			return _equipmentDefs[equipment.GroupId];
		}
	}
}
