using System;
using System.Collections.Generic;
using Fenlera;

/// <summary>
/// Systems register from their Awake. Each frame, every waiting system whose dependencies have
/// all loaded is started; initialised once every registered system has loaded.
/// </summary>
public class SystemLoader : Singleton<SystemLoader>
{
    private List<LoadableSystem> m_waiting = new List<LoadableSystem>();
    private List<LoadableSystem> m_started = new List<LoadableSystem>();
    private Dictionary<LoadableSystem, string> m_names = new Dictionary<LoadableSystem, string>();

    public void RegisterLoadable(LoadableSystem system, string name)
    {
        m_names[system] = name;
        m_waiting.Add(system);
    }

    public bool IsInitialised()
    {
        return m_waiting.Count == 0 && m_started.TrueForAll(system => system.IsLoaded());
    }

    private void Update()
    {
        for (int i = 0; i < m_waiting.Count; i++)
        {
            LoadableSystem system = m_waiting[i];
            if (Array.TrueForAll(system.GetDependencies(), dependency => dependency.IsLoaded()))
            {
                m_waiting.RemoveAt(i);
                m_started.Add(system);
                DebugLog.Log("[SystemLoader] Starting " + m_names[system]);
                system.StartLoad();
                // A system that loads at once may free one earlier in the list, so the scan
                // starts over.
                i = -1;
            }
        }
    }
}
