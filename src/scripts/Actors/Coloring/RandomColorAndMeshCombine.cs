/*
 * Gives each actor a random color set and then merges its meshes. Start copies the material of the
 * first child SkinnedMeshRenderer, sets each of six shader colors from its matching array, and
 * passes the copy to MeshCombiner.Combine.
 */
using System;
using UnityEngine;

namespace GalsaNia.Scripts.Actors
{
	[RequireComponent(typeof(MeshCombiner))]
	public class RandomColorAndMeshCombine : MonoBehaviour

	{
		private MeshCombiner _meshCombiner;
		public Color[] SkinColors;
		public Color[] HairColors;
		public Color[] ClothUpperColors;
		public Color[] ClothLowerColors;
		public Color[] ShoeColors;
		public Color[] MiscColors;

		public void Start()
		{
			_meshCombiner = gameObject.GetComponent<MeshCombiner>();

			var inMat = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial;
			// Changes go to a copy, so other objects sharing the original material are unaffected;
			// an empty array leaves that color unchanged.
			var mat = new Material(inMat);
			if (SkinColors.Length > 0) mat.SetColor("_ColorSkin", SkinColors[_rand.Next(0, SkinColors.Length)]);
			if (HairColors.Length > 0) mat.SetColor("_ColorHair", HairColors[_rand.Next(0, HairColors.Length)]);
			if (ClothUpperColors.Length > 0) mat.SetColor("_ColorClothUpper", ClothUpperColors[_rand.Next(0, ClothUpperColors.Length)]);
			if (ClothLowerColors.Length > 0) mat.SetColor("_ColorClothLower", ClothLowerColors[_rand.Next(0, ClothLowerColors.Length)]);
			if (ShoeColors.Length > 0) mat.SetColor("_ColorShoe", ShoeColors[_rand.Next(0, ShoeColors.Length)]);
			if (MiscColors.Length > 0) mat.SetColor("_ColorMisc", MiscColors[_rand.Next(0, MiscColors.Length)]);

			_meshCombiner.Combine(mat);
		}

		public static System.Random _rand = new System.Random();

	}
}
