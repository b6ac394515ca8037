/*
 * Typed counterpart of AssetReference. It keeps only the asset name, serialized both by Unity and,
 * through the opt-in JsonProperty, by Json.NET. It resolves that name lazily through GetAsset with
 * the same version-based cache. The arbitrator, the cached asset and its version are runtime-only
 * fields held per reference. The == and != operators compare the resolved assets, not the names,
 * so two references are equal when they resolve to the same object or both resolve to null.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

// Looks up an asset of type T by name through the AssetArbitrator.
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class AssetReferenceGeneric<T>
    where T : UnityEngine.Object
{
    [JsonProperty]
    [SerializeField]
    private string m_assetReferenceString;

    /// <summary>
    /// NonSerialized keeps runtime state out of Unity serialization. The OptIn setting keeps it out
    /// of Json.NET output.
    /// </summary>
    [System.NonSerialized]
    private AssetArbitrator m_arbitrator;

    [System.NonSerialized]
    private bool m_hasArbitrator = false;

    [System.NonSerialized]
    private T m_asset;

    [System.NonSerialized]
    private int m_gotAtVersion;

    public AssetReferenceGeneric(T asset)
    {
        if (asset != null)
        {
            m_assetReferenceString = asset.name;
        }
        else
        {
            m_assetReferenceString = null;
        }
    }

    /// <summary>
    /// These keep object identity, so unlike == they ignore resolved assets: two distinct
    /// references to one asset are == but not Equals.
    /// </summary>
    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public string GetName()
    {
        return m_assetReferenceString;
    }

    public T Get()
    {
        var asset = GetAsset();
        if (asset == null)
            return null;

        return asset;
    }

    private string GetAssetString()
    {
        return m_assetReferenceString;
    }

    public T GetAsset()
    {
        if (!string.IsNullOrEmpty(m_assetReferenceString))
        {
            // Any time assets update, our reference to this cached object is now invalid.
            if (!m_hasArbitrator)
            {
                m_arbitrator = Fenlera.Singleton<AssetArbitrator>.Instance;
                m_hasArbitrator = true;
            }

            // Example: cached at version 2, the arbitrator moves to 3 after a group loads, so the
            // next call looks the name up again and stores 3.
            if (m_asset == null || m_arbitrator.GetCurrentVersion() > m_gotAtVersion)
            {
                m_gotAtVersion = m_arbitrator.GetCurrentVersion();
                m_asset = m_arbitrator.GetAssetFromString<T>(m_assetReferenceString);
            }
        }

        return m_asset;
    }

    public static implicit operator AssetReferenceGeneric<T>(T asset)
    {
        return new AssetReferenceGeneric<T>(asset);
    }

    public static implicit operator T(AssetReferenceGeneric<T> reference)
    {
        return reference.GetAsset();
    }

    public static bool operator ==(AssetReferenceGeneric<T> a, AssetReferenceGeneric<T> b)
    {
        if (object.ReferenceEquals(a, null) && object.ReferenceEquals(b, null))
            return true;

        // A null reference equals a reference whose name is empty or whose asset cannot be found.
        // Get() == null goes through Unity's object equality, so a destroyed asset also counts as
        // null.
        if (object.ReferenceEquals(a, null))
            return b.Get() == null;

        if (object.ReferenceEquals(b, null))
            return a.Get() == null;

        // This resolves both sides, so it can trigger lookups on either reference.
        return a.Get() == b.Get();
    }

    public static bool operator !=(AssetReferenceGeneric<T> a, AssetReferenceGeneric<T> b)
    {
        if (object.ReferenceEquals(a, null) && object.ReferenceEquals(b, null))
            return false;

        if (object.ReferenceEquals(a, null))
        {
            if (b.Get() == null)
                return false;

            return true;
        }

        if (object.ReferenceEquals(b, null))
        {
            if (a.Get() == null)
                return false;

            return true;
        }

        // Each null case mirrors the matching case in ==, so != is always the opposite result.
        return a.Get() != b.Get();
    }
}
