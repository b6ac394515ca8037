/*
 * A ScriptableObject holding a serialized list of objects, which GetAsset finds by object name
 * through a name index. The index is built on the first lookup and is not serialized.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu]
public class AssetGroup : ScriptableObject
{
    [SerializeField]
    private Object[] m_assetList;

    [System.NonSerialized]
    private Dictionary<string, Object> m_optimisedDictionary = null;

    private void Optimise()
    {
        m_optimisedDictionary = new Dictionary<string, UnityEngine.Object>();
        foreach (Object prefab in m_assetList)
        {
            if (prefab != null)
            {
                // When names repeat, the later list entry wins. A found object of the wrong type
                // gives null.
                m_optimisedDictionary[prefab.name] = prefab;
            }
        }
    }

    public T GetAsset<T>(string assetName) where T : Object
    {
        if (m_optimisedDictionary == null)
            Optimise();

        Object asset = null;
        m_optimisedDictionary.TryGetValue(assetName, out asset);

        if (asset is T)
            return asset as T;

        return null;
    }
}
