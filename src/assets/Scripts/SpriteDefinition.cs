/*
 * Serializable render settings for a sprite: its textures, the render box size on each axis, a UV
 * offset, and a mesh type that defaults to a quad.
 */
using System;
using GalsaNia.Core.Game.Entities.Modules;
using UnityEngine;

[Serializable]
public class SpriteDefinition
{

    public Texture2D[] Textures;

	public float	RenderBoxSizeX;
	public float	RenderBoxSizeY;
	public float	RenderBoxSizeZ;
	
	public float	uvOffsetX;
	public float	uvOffsetY;
	
	public MeshType	meshType	= MeshType.MeshTypeQuad;
}
