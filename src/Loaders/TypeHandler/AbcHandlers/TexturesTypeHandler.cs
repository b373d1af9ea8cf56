/*
 * Stores a loaded Texture2D array in the TextureRepository under the definition's name. The array
 * is passed on as it is, and data that is not a Texture2D array fails the cast with
 * InvalidCastException.
 */
using System.Collections;
using UnityEngine;
using GalsaNia.Core.Resources;


public class TexturesTypeHandler : IResourceTypeHandler {
    private TextureRepository _spriteRepository;


    public TexturesTypeHandler(TextureRepository spriteRepository) {
        _spriteRepository = spriteRepository;
    }


    #region IResourceTypeHandler Members

    public IEnumerator Handle(ResourceDefinition def, object data) {
        Texture2D[] sprite = (Texture2D[])data;
        _spriteRepository.Add(def.name, sprite);


        yield return null;
    }

    #endregion
}
