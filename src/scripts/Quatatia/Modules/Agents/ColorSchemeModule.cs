/*
 * Holds an agent's six body colors and mirrors them into a colorable material through named shader
 * properties. Colors can be set before a material exists: they are stored, and assigning
 * ColorableMaterial later writes all six at once. After that, each color setter also updates the
 * material directly. UseRandomColors is fixed at construction. A static counter goes up in the
 * constructor and down in the finalizer.
 */
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents
{
	/// <summary>
	/// Shader property names written by ColorSchemeModule; a material that lacks these properties
	/// shows none of the colors.
	/// </summary>
	public static class MaterialColorPropertyName
	{
		public static string Hair = "_ColorHair";
		public static string Skin = "_ColorSkin";
		public static string ClothUpper = "_ColorClothUpper";
		public static string ClothLower = "_ColorClothLower";
		public static string Shoe = "_ColorShoe";
		public static string Misc = "_ColorMisc";
	}

	public class ColorSchemeModule : IGameEntityModule
	{
		private GameEntity _owner;
		private Material _colorableMaterial;
		/// <summary>
		/// Incremented per construction and decremented only when the garbage collector finalizes
		/// an instance, so it can count modules that are no longer referenced.
		/// </summary>
		public static int InstanceCount;

		private Color _hairColor;
		private Color _skinColor;
		private Color _clothUpperColor;
		private Color _clothLowerColor;
		private Color _shoeColor;
		private Color _miscColor;

		public ColorSchemeModule(bool useRandomColors = true)
		{
			InstanceCount++;
			UseRandomColors = useRandomColors;
		}

		public GameEntity Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}

		public Material ColorableMaterial
		{
			get { return _colorableMaterial; }
			// Writes all stored colors into the new material, including any set before it was
			// assigned.
			set
			{
				_colorableMaterial = value;
				_colorableMaterial.SetColor(MaterialColorPropertyName.Hair, _hairColor);
				_colorableMaterial.SetColor(MaterialColorPropertyName.Skin, _skinColor);
				_colorableMaterial.SetColor(MaterialColorPropertyName.ClothUpper, _clothUpperColor);
				_colorableMaterial.SetColor(MaterialColorPropertyName.ClothLower, _clothLowerColor);
				_colorableMaterial.SetColor(MaterialColorPropertyName.Shoe, _shoeColor);
				_colorableMaterial.SetColor(MaterialColorPropertyName.Misc, _miscColor);
			}
		}

		~ColorSchemeModule()
		{
			InstanceCount--;
		}

		public Color HairColor
		{
			get { return _hairColor; }
			set
			{
				_hairColor = value;
				if (_colorableMaterial != null)
				{
					_colorableMaterial.SetColor(MaterialColorPropertyName.Hair, value);
				}
			}
		}

		public Color SkinColor
		{
			get { return _skinColor; }
			set
			{
				_skinColor = value;
				if (_colorableMaterial != null)
				{
					_colorableMaterial.SetColor(MaterialColorPropertyName.Skin, value);
				}
			}
		}

		/// <summary>
		/// Maps to the upper-cloth property; lower clothing has its own ClothLowerColor.
		/// </summary>
		public Color ClothColor
		{
			get { return _clothUpperColor; }
			set
			{
				_clothUpperColor = value;
				if (_colorableMaterial != null)
				{
					_colorableMaterial.SetColor(MaterialColorPropertyName.ClothUpper, value);
				}
			}
		}

		public Color ClothLowerColor
		{
			get { return _clothLowerColor; }
			set
			{
				_clothLowerColor = value;
				if (_colorableMaterial != null)
				{
					_colorableMaterial.SetColor(MaterialColorPropertyName.ClothLower, value);
				}
			}
		}

		public Color ShoeColor
		{
			get { return _shoeColor; }
			set
			{
				_shoeColor = value;
				if (_colorableMaterial != null)
				{
					_colorableMaterial.SetColor(MaterialColorPropertyName.Shoe, value);
				}
			}
		}

		public Color MiscColor
		{
			get { return _miscColor; }
			set
			{
				_miscColor = value;
				if (_colorableMaterial != null)
				{
					_colorableMaterial.SetColor(MaterialColorPropertyName.Misc, value);
				}
			}
		}

		public bool UseRandomColors
		{
			get; private set;
		}
	}
}
