/*
 * Wraps a StoreProducts asset in a serializable reference, with implicit conversions both ways so
 * either type can be passed where the other is expected.
 */
using System;

[Serializable]
public class AllStoreProductsAssetReference : AssetReferenceGeneric<StoreProducts>
{
	public AllStoreProductsAssetReference(StoreProducts asset) : base(asset)
	{
	}
    public static implicit operator AllStoreProductsAssetReference(StoreProducts asset)
    {
        return new AllStoreProductsAssetReference(asset);
    }
    public static implicit operator StoreProducts(AllStoreProductsAssetReference reference)
    {
        return reference.GetAsset();
    }
}
