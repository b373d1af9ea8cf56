/*
 * Stores SpriteDefinitions by key, choosing the mesh type and render box from the key's prefix and
 * a few exact names, then announces the key on the message bus.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;

public class TextureRepository : Definitions<string, SpriteDefinition> {

    private IMessageBus _messageBus;

    public TextureRepository(IMessageBus messageBus) :base()
    {
        _messageBus = messageBus;
    }

	
	/// <summary>
	/// Keys starting with "grounds" get a terrain mesh with no render box, and keys starting with
	/// "enclosures" get quads sized by name. Every other key gets a plain quad with the box and
	/// offsets left at zero.
	/// </summary>
	internal void Add(string p, Texture2D[] sprite)
    {
        if (p.StartsWith("grounds"))
        {
            AddDefinition(p,
                new SpriteDefinition
                {
					Textures	=	sprite,
					meshType	=	MeshType.MeshTypeTerrain
				}
            );
        }
        else
        if (p.StartsWith("enclosures"))
        {
            // The two outer corners share a 2×1×2 box and differ only in UV offset: the south
            // corner shifts 0.2 on Y and the west corner shifts 0.4 on X.
            if (p == "enclosures.enc_gras_outer_corner_s") {
                AddDefinition(p,
                new SpriteDefinition
                {
					Textures			=	sprite,
					meshType			=	MeshType.MeshTypeQuad,
					RenderBoxSizeX      =	2f,
					RenderBoxSizeY		=	1f,
					RenderBoxSizeZ		=	2f,
                    uvOffsetX           =   0,
                    uvOffsetY           =   0.2f
				}
                );
            }else if (p == "enclosures.enc_gras_outer_corner_w") {
                AddDefinition	(p,
                new SpriteDefinition
                {
					Textures			=	sprite,
					meshType			=	MeshType.MeshTypeQuad,
					RenderBoxSizeX      =	2f,
					RenderBoxSizeY		=	1f,
					RenderBoxSizeZ		=	2f,
                    uvOffsetX           =   0.4f,
                    uvOffsetY           =   0
				}
					);
            } else if (p == "enclosures.enc_gras_edge_nw"){
                // The nw and se edges are thin boxes, 0.1 along X and 4 along Z, with no UV
                // offset.
                AddDefinition	(p,
                new SpriteDefinition
                {
					Textures			=	sprite,
					meshType			=	MeshType.MeshTypeQuad,
					RenderBoxSizeX      =	0.1f,
					RenderBoxSizeY		=	1f,
					RenderBoxSizeZ		=	4f
				}
					);
            } else if (p == "enclosures.enc_gras_edge_se"){
                AddDefinition	(p,
                new SpriteDefinition
                {
					Textures			=	sprite,
					meshType			=	MeshType.MeshTypeQuad,
					RenderBoxSizeX      =	0.1f,
					RenderBoxSizeY		=	1f,
					RenderBoxSizeZ		=	4f
				}
					);
            }
            else
            {
                // Any other enclosure name gets the 2×1×2 box without an offset.
                AddDefinition(p,
                new SpriteDefinition
                {
					Textures			=	sprite,
					meshType			=	MeshType.MeshTypeQuad,
					RenderBoxSizeX      =	2f,
					RenderBoxSizeY		=	1f,
					RenderBoxSizeZ		=	2f
            	}
                );
            }
        }
        else
        {
            AddDefinition(p,
                new SpriteDefinition
                {
					Textures			=	sprite,
					meshType			=	MeshType.MeshTypeQuad
                }
					);
        }
        
		// Publishing follows every branch, so each Add announces its key exactly once.
		_messageBus.Publish(new ResourceMessage(this, p));
	}
	
}
