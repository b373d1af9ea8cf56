/*
 * Stores one loaded Texture2D in the TextureRepository under the definition's name, wrapped in a
 * one-element array so it has the same shape as the multi-texture entries.
 */
using System.Collections;
using UnityEngine;
using GalsaNia.Core.Resources;


public class TextureTypeHandler : IResourceTypeHandler {
    private TextureRepository _textureRepository;


    public TextureTypeHandler(TextureRepository textureRepository) {
        _textureRepository = textureRepository;
    }


    #region IResourceTypeHandler Members

    public IEnumerator Handle(ResourceDefinition def, object data) {
        Texture2D sprite = (Texture2D)data;
        _textureRepository.Add(def.name, new[] { sprite });


        yield return null;
    }

    #endregion
}
