using System.Collections.Generic;
using UnityEngine;
using Fenlera;

/// <summary>
/// The worlds in play order and the store's products, resolved by name through AssetArbitrator,
/// so a downloaded pack can replace the built-in ones.
/// </summary>
public class GameData : Singleton<GameData>
{
    [SerializeField]
    private AllWorldBlueprintAssetReference m_allWorlds;
    [SerializeField]
    private AllStoreProductsAssetReference m_storeProducts;

    private List<WorldBlueprint> m_worlds;

    /// <summary>
    /// Reads the world list again, picking up a newer worlds asset.
    /// </summary>
    public void UpdateWorldData()
    {
        m_worlds = m_allWorlds.Get().GetAllWorlds();
    }

    public WorldBlueprint GetWorldBlueprint(int index)
    {
        return GetWorlds()[index];
    }

    public int GetWorldCount()
    {
        return GetWorlds().Count;
    }

    public StoreProducts GetStoreProducts()
    {
        return m_storeProducts.Get();
    }

    private List<WorldBlueprint> GetWorlds()
    {
        if (m_worlds == null)
        {
            UpdateWorldData();
        }
        return m_worlds;
    }
}
