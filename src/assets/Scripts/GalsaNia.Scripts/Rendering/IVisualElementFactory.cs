using System;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Scripts.Rendering
{
	/// <summary>
	/// resourcePack is passed together with spriteName; both are plain strings.
	/// </summary>
	public interface IVisualElementFactory
	{
		/// <summary>
		/// Update a gamobject with a sprite and an entity for use with the 2d billboard
		/// </summary>
		/// <param name="gameObject">Game Object.</param>
		/// <param name="spriteName">Sprite name</param>
		/// <param name="entity">Entity.</param>
		void CreateVisualElement(GameObject gameObject, string resourcePack, string spriteName, GameEntity entity);		
	}
}
