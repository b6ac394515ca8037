using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Purpose of this class is to give centralised authority over where Unity objects are gathered from.
/// This could be from Asset Bundles, or straight from AssetGroups in build.
/// </summary>
public class AssetArbitrator : Fenlera.Singleton<AssetArbitrator>
{
    [SerializeField]
    private AssetGroup[] m_assetGroupBuiltIn;

    [SerializeField]
    private AssetGroup m_looseAssetsGroup;

    private int m_currentVersion = 0;
    private List<AssetGroup> m_assetGroupsAdditional = new List<AssetGroup>();

    void Start()
    {
        LoadFromNewData();
        Fenlera.Singleton<AssetVersionCatalogue>.Instance.OnAnyNewData += LoadFromNewData;
    }

    private void LoadFromNewData()
    {
        // Each refresh rebuilds the downloaded-pack list from scratch, so removed packs disappear.
        bool hadPacks = m_assetGroupsAdditional.Count > 0;
        m_assetGroupsAdditional.Clear();

        var groups = Fenlera.Singleton<AssetVersionCatalogue>.Instance.LoadAllFromAssetBundles<AssetGroup>();
        DebugLog.Log("[AssetArbitrator] Update - with: " + groups.Count + " new packs!");
        if (groups.Count > 0 || hadPacks)
        {
            // Bumping the version invalidates every cached AssetReference lookup; it is bumped
            // whenever a pack loads or earlier packs were removed.
            m_currentVersion++;
            foreach (AssetGroup assetGroup in groups)
            {
                // Inserting at the front reverses the load order, so later-loaded packs take
                // priority in name lookup.
                m_assetGroupsAdditional.Insert(0, assetGroup);
            }

            if (OnAnyNewAssets != null)
                OnAnyNewAssets();
        }
    }

    public event Action OnAnyNewAssets;

    public int GetCurrentVersion()
    {
        return m_currentVersion;
    }

    /// <summary>
    /// Downloaded packs are searched before built-in groups, so a pack can override a built-in
    /// asset of the same name. Returns null if nothing matches the name and type.
    /// </summary>
    public T GetAssetFromString<T>(string assetName) where T : UnityEngine.Object
    {
        var optimisedGroupCount = m_assetGroupsAdditional.Count;
        for (int i = 0; i < optimisedGroupCount; i++)
        {
            T asset = m_assetGroupsAdditional[i].GetAsset<T>(assetName);
            if (asset != null)
            {
                return asset;
            }
        }

        if (m_assetGroupBuiltIn != null)
        {
            for (int i = 0; i < m_assetGroupBuiltIn.Length; i++)
            {
                T asset = m_assetGroupBuiltIn[i].GetAsset<T>(assetName);
                if (asset != null)
                {
                    return asset;
                }
            }
        }

        return null;
    }
}
