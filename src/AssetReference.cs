/*
 * Stores an asset only as its name and resolves it through AssetArbitrator on demand. GetAsset
 * caches the resolved object together with the arbitrator's version, and looks the name up again
 * when the cache is null or that version has moved past the stored one. Implicit conversions turn
 * an object into a reference and a reference back into an object.
 */
using UnityEngine;
using System;

[Serializable]
public class AssetReference
{
    [SerializeField]
    private string m_assetReferenceString;

    private UnityEngine.Object m_asset;
    private int m_gotAtVersion;

    public AssetReference(UnityEngine.Object asset)
    {
        if (asset != null)
        {
            // Because only the name is kept, an asset with the same name from a loaded group is
            // found before the built-in one.
            m_assetReferenceString = asset.name;
        }
        else
        {
            m_assetReferenceString = null;
        }
    }

    public T Get<T>() where T : UnityEngine.Object
    {
        var asset = GetAsset();
        if (asset == null)
            return null;

        return GetAsset() as T;
    }

    private string GetAssetString()
    {
        return m_assetReferenceString;
    }

    public UnityEngine.Object GetAsset()
    {
        // A null or empty name skips the lookup and returns whatever is cached, which is null for
        // a new reference.
        if (!string.IsNullOrEmpty(m_assetReferenceString))
        {
            // Any time assets update, our reference to this cached object is now invalid.
            if (m_asset == null || Fenlera.Singleton<AssetArbitrator>.Instance.GetCurrentVersion() > m_gotAtVersion)
            {
                m_gotAtVersion = Fenlera.Singleton<AssetArbitrator>.Instance.GetCurrentVersion();
                m_asset = Fenlera.Singleton<AssetArbitrator>.Instance.GetAssetFromString<UnityEngine.Object>(m_assetReferenceString);
            }
        }   

        return m_asset;
    }

    public static implicit operator AssetReference(UnityEngine.Object asset)
    {
        return new AssetReference(asset);
    }

    public static implicit operator UnityEngine.Object(AssetReference reference)
    {
        // The reference must not be null here, or this throws.
        return reference.GetAsset();
    }
}
