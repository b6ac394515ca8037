/*
 * Wraps an AllWorldBlueprints asset in a serializable reference, with implicit conversions both
 * ways so either type can be passed where the other is expected.
 */
using System;

[Serializable]
public class AllWorldBlueprintAssetReference : AssetReferenceGeneric<AllWorldBlueprints>
{
	public AllWorldBlueprintAssetReference(AllWorldBlueprints asset) : base(asset)
	{
	}
    public static implicit operator AllWorldBlueprintAssetReference(AllWorldBlueprints asset)
    {
        return new AllWorldBlueprintAssetReference(asset);
    }
    public static implicit operator AllWorldBlueprints(AllWorldBlueprintAssetReference reference)
    {
        return reference.GetAsset();
    }
}
