/*
 * Root of the saved game: per-world progress, a separate debug world, the bonsai tree, the
 * inventory, UI unlock flags and counters. World data is created on demand from GameData
 * blueprints. The current world is the first one not marked complete. When the game did not boot
 * through the initial scene, the debug world replaces normal progress.
 */
using UnityEngine;
using Newtonsoft.Json;
using Fenlera;

[JsonObject(MemberSerialization.OptIn)]
public class SaveDataModel
{

    /// <summary>
    /// The deserializer also runs this constructor, so these defaults remain only for values
    /// missing from the file. The bonsai tree has no branches until its Setup runs.
    /// </summary>
    public SaveDataModel()
    {
        BonsaiTreeData = new BonsaiData();
        LocalInventory = new Inventory();
        m_uiUnlocks = new UIUnlocks();
        BonsaiWaterDrops = 10;
        PrevShownBoxes = 0;
        BoxesToOpen = 0;
    }

    /// <summary>
    /// Worlds are made lazily: asking past the end grows the array and builds only the requested
    /// world; a world skipped that way is built when it is asked for.
    /// </summary>
    public WorldData GetWorldData(int worldDataIndex)
    {
        if (m_allWorldData != null && worldDataIndex < m_allWorldData.Length && m_allWorldData[worldDataIndex] != null)
        {
            return m_allWorldData[worldDataIndex];
        }

        // Example: with 2 stored worlds, asking for index 4 makes an array of 5 that holds the old
        // two. It builds index 4 and leaves 2 and 3 null.
        WorldData[] newArray = new WorldData[Mathf.Max(worldDataIndex + 1, m_allWorldData != null ? m_allWorldData.Length : 0)];

        if (m_allWorldData != null)
        {
            for (int i = 0; i < m_allWorldData.Length; i++)
            {
                newArray[i] = m_allWorldData[i];
            }
        }

        WorldBlueprint wb = Singleton<GameData>.Instance.GetWorldBlueprint(worldDataIndex);
        newArray[worldDataIndex] = new WorldData(wb);
        m_allWorldData = newArray;
        return m_allWorldData[worldDataIndex];
    }

    public int GetWorldDataIndex(WorldData wd)
    {
        for (int i = 0; m_allWorldData != null && i < m_allWorldData.Length; i++)
        {
            if (m_allWorldData[i] == wd)
            {
                return i;
            }
        }

        return -1;
    }

    public WorldData GetCurrentWorld()
    {
        // Otherwise returns whatever GetDebugWorldData last stored, which is null if it has never
        // run for this save.
        if (InitialSceneLoader.BootedWithInitialScene)
        {
            return GetWorldData(GetCurrentWorldIndex());
        }
        else
        {
            return m_debugWorldData;
        }
    }

    public WorldData GetDebugWorldData( WorldBlueprint debugWorld )
    {
        // A different world ID replaces the stored debug world, so its progress is discarded.
        if( m_debugWorldData == null || m_debugWorldData.WorldID != debugWorld.GetUniqueIdentifier() )
        {
            m_debugWorldData = new WorldData( debugWorld );
        }
        return m_debugWorldData;
    }

    /// <summary>
    /// Counts complete worlds from the start until the first incomplete one. [complete, complete,
    /// incomplete] gives 2, and three complete worlds give 3, one past the last index.
    /// </summary>
    public int GetCurrentWorldIndex()
    {
        int currentWorld = 0;

        if (m_allWorldData != null)
        {
            for (int i = 0; i < m_allWorldData.Length; i++)
            {
                if (m_allWorldData[i].IsWorldComplete)
                {
                    currentWorld = i + 1;
                }
                else
                {
                    break;
                }
            }
        }

        return currentWorld;
    }

    /// <summary>
    /// Returns false until as many worlds have been built as GameData lists; after that, only the
    /// last stored world's flag is checked.
    /// </summary>
    public bool HasCompletedLastWorld()
    {
        if (m_allWorldData.Length < Singleton<GameData>.Instance.GetWorldCount())
        {
            return false;
        }
        return m_allWorldData[m_allWorldData.Length - 1].IsWorldComplete;
    }

    [JsonProperty] private WorldData[] m_allWorldData;

    [JsonProperty] private WorldData m_debugWorldData;

    [JsonProperty] public BonsaiData BonsaiTreeData { get; private set; }

    [JsonProperty] public Inventory LocalInventory { get; private set; }

    [JsonProperty] public UIUnlocks m_uiUnlocks;

    [JsonProperty] public int BonsaiWaterDrops { get; set; }

    [JsonProperty] public int PrevShownBoxes { get; set; }

    [JsonProperty] public int BoxesToOpen { get; set; }
}
