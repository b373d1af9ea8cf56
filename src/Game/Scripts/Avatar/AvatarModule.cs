/*
 * Applies an avatar's six equipment choices to rendering, either as colors written into a material
 * or as a composed texture. Both paths resolve each equipment id through the manager. The texture
 * path pastes each group's texture into its type's rectangle from GetTextureBounds.
 */
namespace GalsaNia.Quatatia.Modules.Avatar
{
	using System;
	using GalsaNia.Quatatia.Modules.Agents;
	using UnityEngine;

	public class AvatarModule
	{
		public AvatarModule(VOAvatar avatar, IAvatarManager manager)
		{
			_avatar = avatar;
			_manager = manager;
		}

		public VOAvatar Avatar
		{
			get { return _avatar; }
		}

		private VOAvatar _avatar;
		private readonly IAvatarManager _manager;
		private Texture2D _texture;

		/// <summary>
		/// Every id must resolve, because a null template from GetEquipment throws here. The
		/// headdress color goes to the Misc property.
		/// </summary>
		public void UpdateMaterial(Material mat)
		{
			mat.SetColor(MaterialColorPropertyName.Hair, _manager.GetEquipment(_avatar.HairId).Color);
			mat.SetColor(MaterialColorPropertyName.Skin, _manager.GetEquipment(_avatar.SkinId).Color);
			mat.SetColor(MaterialColorPropertyName.ClothUpper, _manager.GetEquipment(_avatar.UpperClothId).Color);
			mat.SetColor(MaterialColorPropertyName.ClothLower, _manager.GetEquipment(_avatar.LowerClothId).Color);
			mat.SetColor(MaterialColorPropertyName.Shoe, _manager.GetEquipment(_avatar.ShoeId).Color);
			mat.SetColor(MaterialColorPropertyName.Misc, _manager.GetEquipment(_avatar.HeaddressId).Color);
		}

		private Texture2D GetCustomTexture()
		{
			// Created once and reused, so later calls overwrite the same 1024x1024 texture in
			// place.
			if (_texture == null)
			{
				_texture = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
				_texture.name = "avatar_texture";
			}
			WriteEquipmentTexture(_manager.GetEquipment(_avatar.HairId), _texture);
			WriteEquipmentTexture(_manager.GetEquipment(_avatar.SkinId), _texture);
			WriteEquipmentTexture(_manager.GetEquipment(_avatar.UpperClothId), _texture);
			WriteEquipmentTexture(_manager.GetEquipment(_avatar.LowerClothId), _texture);
			WriteEquipmentTexture(_manager.GetEquipment(_avatar.ShoeId), _texture);
			WriteEquipmentTexture(_manager.GetEquipment(_avatar.HeaddressId), _texture);
			return _texture;
		}

		private void WriteEquipmentTexture(IEquipmentTemplate equipment, Texture2D targetTex)
		{
			// The path uses GroupId, so every color variant in a group shares one texture.
			var tex = Resources.Load<Texture2D>("Textures/" + equipment.GroupId);
			var textureBounds = equipment.Type.GetTextureBounds();
			var pixels = tex.GetPixels();
			targetTex.SetPixels((int) textureBounds.x, (int) textureBounds.y, (int) textureBounds.z, (int) textureBounds.w, pixels);
			// Apply runs after each part, so one full composite uploads six times.
			targetTex.Apply();
		}
	}
}
