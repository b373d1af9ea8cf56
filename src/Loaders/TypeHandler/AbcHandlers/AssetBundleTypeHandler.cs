/*
 * Base handler for asset bundles: Handle casts the loaded data to AssetBundle and returns the
 * subclass's ProcessAssetBundle enumerator.
 */
using System.Collections;
using GalsaNia.Core.Resources;
using UnityEngine;

public abstract class AssetBundleTypeHandler : IResourceTypeHandler
{
    #region IResourceTypeHandler Members


    public IEnumerator Handle(ResourceDefinition def, object data)
    {
        // The cast throws InvalidCastException when data is anything other than an AssetBundle.
        AssetBundle ab = (AssetBundle) data;
        return ProcessAssetBundle(def, ab);
    }

    #endregion

    protected abstract IEnumerator ProcessAssetBundle(ResourceDefinition def, AssetBundle ab);
}
