/*
 * Keeps a catalogue of versioned asset files in local storage, loads them (as asset bundles where
 * flagged) and keeps the catalogue in step with built-in assets and a Parse cloud function.
 * Loading runs in a fixed order: InitialLoad reads the saved JSON list for this app version and
 * loads each entry. HandleBuiltInAssets then merges the built-in assets and Initialised becomes
 * true. Unless local-only, the code then waits for unpause and save data, asks the server what to
 * fetch, and starts one coroutine per pending download. Apart from the reset in InitialLoad, only
 * LoadAsset and UnloadAsset change m_cachedAssets and m_loadedAssetBundles, and they also run the
 * per-identifier callbacks and raise OnAnyNewData.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

using UnityEngine;

using Parse;
using Newtonsoft.Json;

/// <summary>
/// IsLoaded reports Initialised, which turns true once built-in assets are merged, before any
/// server query or download has run.
/// </summary>
public class AssetVersionCatalogue : Fenlera.Singleton<AssetVersionCatalogue>, LoadableSystem
{
    /// <summary>
    /// An asset shipped in the build. HandleBuiltInAssets writes its bytes to the cache path for
    /// its identifier and version and loads it, unless a cached copy has a higher version.
    /// </summary>
    [System.Serializable]
    public class BuiltInAsset
    {
        [SerializeField]
        public TextAsset m_asset;
        [SerializeField]
        public string m_identifier;
        [SerializeField]
        public int m_versionNumber;
    }

    /// <summary>
    /// Each entry's m_asset is set to null after the merge, so these bytes can be used only once
    /// per run.
    /// </summary>
    [SerializeField]
    private BuiltInAsset[] m_builtInAssets;
    /// <summary>
    /// Sent as the "gameID" parameter of the cloud call.
    /// </summary>
    [SerializeField]
    private string m_gameId = null;
    /// <summary>
    /// When true, InitialLoad skips the server query and only merges built-in assets.
    /// </summary>
    [SerializeField]
    private bool m_useLocalOnly = false;

    /// <summary>
    /// Checked before the server query and by each download after its bytes arrive but before they
    /// are written; a request already in flight keeps running.
    /// </summary>
    private bool m_isPaused = false;

    /// <summary>
    /// Assets whose files exist and have loaded; SaveAssetList serialises this list. The property
    /// hands out the live list, not a copy.
    /// </summary>
    private List<DownloadableAsset> m_cachedAssets = new List<DownloadableAsset>();
    public List<DownloadableAsset> CachedAssets { get { return m_cachedAssets; } }

    /// <summary>
    /// Filled by CheckForNewVersions with at most one entry per identifier. Each download removes
    /// its own entry when it ends, whether it succeeded or failed.
    /// </summary>
    private List<DownloadableAsset> m_toDownload = new List<DownloadableAsset>();
    public List<DownloadableAsset> AssetsToDownload { get { return m_toDownload; } }

    /// <summary>
    /// Keyed by FileIdentifier, so only one bundle per identifier is tracked.
    /// </summary>
    private Dictionary<string, AssetBundle> m_loadedAssetBundles = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Values are multicast delegates. Invoking a multicast Func returns only the last subscriber's
    /// result, so in LoadAsset only that one decides whether a load is kept.
    /// </summary>
    private Dictionary<string, Func<DownloadableAsset, bool>> m_assetAddedCallBackDictionary = new Dictionary<string, Func<DownloadableAsset, bool>>();
    private Dictionary<string, Func<DownloadableAsset, bool>> m_assetRemovedCallBackDictionary = new Dictionary<string, Func<DownloadableAsset, bool>>();

    /// <summary>
    /// Raised once after each bulk load, and after a single load or unload only when its
    /// callNewData flag is set.
    /// </summary>
    public event Action OnAnyNewData;
    public bool Initialised { get; private set; }

    /// <summary>
    /// For example, Application.version "1.4.2" gives ".../AssetVersions_1_4_2.dat". A new app
    /// version therefore starts with no saved list.
    /// </summary>
    private string GetFilename()
    {
        return DataPathResolver.persistentDataPath + "/AssetVersions_" + Application.version.Replace(".", "_") + ".dat";
    }

    /// <summary>
    /// Deletes each file in the persistent data folder whose name contains "_VER_" and not ".json"
    /// and whose full path matches no cached asset's path, ignoring case. Delete errors are
    /// swallowed.
    /// </summary>
    private void ClearUpOldData()
    {
        DirectoryInfo info = new DirectoryInfo(DataPathResolver.persistentDataPath);
        FileInfo[] files = info.GetFiles();
        foreach (FileInfo file in files)
        {
            string fileName = file.Name;
            if (fileName.Contains("_VER_") && !fileName.Contains(".json"))
            {
                bool found = false;
                foreach (DownloadableAsset asset in m_cachedAssets)
                {
                    if (asset.GetPath().ToLower() == file.FullName.ToLower())
                    {
                        found = true;
                    }
                }

                if (found == false)
                {
                    try
                    {
                        File.Delete(file.FullName);
                    }
                    catch
                    {
                    }
                }
            }
        }

    }
    private void Awake()
    {
        // Registering the subclass lets CheckForNewVersions test cloud results with "is
        // DownloadableAsset".
        ParseObject.RegisterSubclass<DownloadableAsset>();

        Fenlera.Singleton<SystemLoader>.Instance.RegisterLoadable(this, "AssetVersionCatalogue");
    }

    public void StartLoad()
    {
        StartCoroutine(InitialLoad());
    }

    public bool IsLoaded()
    {
        return Initialised;
    }

    public LoadableSystem[] GetDependencies()
    {
        return new LoadableSystem[] { };
    }

	private IEnumerator InitialLoad()
    {
        if (m_useLocalOnly)
        {
            DebugLog.LogWarning("[AssetVersionCatalogue] Using Local Data only!!");
        }

        // Cleared first because LoadAsset adds back only entries whose file exists and whose dates
        // are valid.
        m_cachedAssets = new List<DownloadableAsset>();
        List<DownloadableAsset> cachedAssets = new List<DownloadableAsset>();
        try
        {
            if (FileSystem.Provider.Exists(GetFilename(), FileSystem.FileType.FileCacheHighImportance))
            {
                string data = FileSystem.Provider.ReadAllText(GetFilename(), FileSystem.FileType.FileCacheHighImportance);

                cachedAssets = JsonConvert.DeserializeObject<List<DownloadableAsset>>(data);

                if (cachedAssets == null)
                {
                    cachedAssets = new List<DownloadableAsset>();
                }

                // Entries without an identifier are dropped, since callbacks and bundles are keyed
                // by it.
                cachedAssets.RemoveAll((DownloadableAsset da) => { return string.IsNullOrEmpty(da.FileIdentifier); });
            }
            else
            {
                cachedAssets = new List<DownloadableAsset>();
            }

        }
        catch (Exception e)
        {
            DebugLog.LogError(e);
        }

        foreach (DownloadableAsset da in cachedAssets)
        {
            // Loaded without saving or a per-entry event; a single OnAnyNewData follows the loop.
            bool success = LoadAsset(da, false, false);
        }

        // Inform that we've loaded in the one's that exist.
        if (OnAnyNewData != null)
        {
            OnAnyNewData();
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();

        // Update the catalog...
        if (!m_useLocalOnly)
        {
            // UpdateCatalogue sets Initialised itself after built-ins and before any network work;
            // this coroutine ends once downloads are started, not finished.
            yield return StartCoroutine(UpdateCatalogue());
        }
        else
        {
            yield return StartCoroutine(HandleBuiltInAssets());
            Initialised = true;
        }
    }

    public bool IsAssetCallbackRegestered(string identifier)
    {
        // True if either an added or a removed callback exists for the identifier.
        return m_assetAddedCallBackDictionary.ContainsKey(identifier) || m_assetRemovedCallBackDictionary.ContainsKey(identifier);
    }

    /// <summary>
    /// Runs the removed callbacks and then the added callbacks for every cached asset. The added
    /// callbacks' results are ignored here, so a false does not unload anything.
    /// </summary>
    public void DebugReloadCurrentCachedAssets()
    {
        foreach(DownloadableAsset asset in m_cachedAssets)
        {
            if (m_assetRemovedCallBackDictionary.ContainsKey(asset.FileIdentifier))
            {
                m_assetRemovedCallBackDictionary[asset.FileIdentifier](asset);
            }

            if (m_assetAddedCallBackDictionary.ContainsKey(asset.FileIdentifier))
            {
                m_assetAddedCallBackDictionary[asset.FileIdentifier](asset);
            }
        }        
    }

    public void PauseDownloads(bool pause)
    {
        m_isPaused = pause;
    }

    /// <summary>
    /// Drops every delegate registered for the identifier; a null or empty identifier does nothing.
    /// </summary>
    public void UnregisterCallbacksForAsset(string identifier)
    {
        if (!string.IsNullOrEmpty(identifier))
        {
           if(m_assetAddedCallBackDictionary.ContainsKey(identifier))
           {
               m_assetAddedCallBackDictionary.Remove(identifier);
           }

           if (m_assetRemovedCallBackDictionary.ContainsKey(identifier))
           {
               m_assetRemovedCallBackDictionary.Remove(identifier);
           }
        }

    }

    /// <summary>
    /// New callbacks are appended to any existing chain. Only the newly passed added callback is
    /// then run at once for cached assets with this identifier.
    /// </summary>
    public void RegisterForAsset(string identifier, Func<DownloadableAsset, bool> assetAddedCallback, Func<DownloadableAsset, bool> assetRemovedCallback = null)
    {
        if (m_assetAddedCallBackDictionary.ContainsKey(identifier))
        {
            m_assetAddedCallBackDictionary[identifier] += assetAddedCallback;
        }
        else
        {
            m_assetAddedCallBackDictionary[identifier] = assetAddedCallback;
        }
        if (assetRemovedCallback != null)
        {
            if (m_assetRemovedCallBackDictionary.ContainsKey(identifier))
            {
                m_assetRemovedCallBackDictionary[identifier] += assetRemovedCallback;
            }
            else
            {
                m_assetRemovedCallBackDictionary[identifier] = assetRemovedCallback;
            }
        }
        // Rejected assets are gathered first because UnloadAsset removes them from m_cachedAssets,
        // which is being enumerated.
        List<DownloadableAsset> assetsToCleanUp = new List<DownloadableAsset>();
        foreach (DownloadableAsset da in m_cachedAssets)
        {
            if (da.FileIdentifier == identifier)
            {
                bool success = assetAddedCallback(da);
                if (!success)
                {
                    assetsToCleanUp.Add(da);
                }
            }
        }

        foreach(DownloadableAsset da in assetsToCleanUp)
        {
            // Unloads without saving and with notification; this runs the removed callbacks,
            // including one just registered. The file is not deleted.
            UnloadAsset(da, false, true);
        }
    }

    /// <summary>
    /// Collects every asset of type T from every loaded bundle and skips destroyed bundles.
    /// </summary>
    public List<T> LoadAllFromAssetBundles<T>() where T : UnityEngine.Object
    {
        List<T> returnList = new List<T>();
        foreach(AssetBundle ab in m_loadedAssetBundles.Values)
        {
            if (ab != null)
            {
                UnityEngine.Object[] assets = ab.LoadAllAssets(typeof(T));
                foreach (UnityEngine.Object asset in assets)
                {
                    if (asset is T)
                    {
                        returnList.Add(asset as T);
                    }
                }
            }
        }

        return returnList;
    }

    /// <summary>
    /// Returns the asset from the first bundle that contains the name, or null if none does.
    /// Dictionary enumeration order is unspecified, so which bundle wins a duplicate name is not
    /// fixed.
    /// </summary>
    public UnityEngine.Object LoadFromAssetBundles(string identifier)
    {
        UnityEngine.Object returnObject = null;
        foreach (AssetBundle ab in m_loadedAssetBundles.Values)
        {
            if (ab != null && ab.Contains(identifier))
            {
                returnObject = ab.LoadAsset(identifier);
                break;
            }
        }

        return returnObject;
    }

    public T LoadFromAssetBundles<T>(string identifier) where T : UnityEngine.Object
    {
        T returnObject = null;
        foreach (AssetBundle ab in m_loadedAssetBundles.Values)
        {
            if (ab != null && ab.Contains(identifier))
            {
                returnObject = ab.LoadAsset<T>(identifier);
                break;
            }
        }

        return returnObject;
    }

	/// <summary>
	/// For example, a built-in version 3 against cached version 5 keeps the cached copy. Built-in 3
	/// against cached 3 unloads the cached entry and rewrites and loads the built-in. If m_asset is
	/// null, a cached entry with an equal or lower version is still unloaded and nothing is added.
	/// </summary>
	private IEnumerator HandleBuiltInAssets()
	{
        foreach (BuiltInAsset bia in m_builtInAssets)
        {
            bool shouldAdd = bia.m_asset != null;

            DownloadableAsset toRemove = null;
            foreach(DownloadableAsset compare in m_cachedAssets)
            {
                if(compare.FileIdentifier == bia.m_identifier)
                {
                    if(bia.m_versionNumber < compare.FileVersion)
                    {
                        shouldAdd = false;
                    }
                    else
                    {                           
                        toRemove = compare;                            
                    }
                }
            }

            if (toRemove != null)
            {
                UnloadAsset(toRemove, false, false);
            }

            if (shouldAdd && bia.m_asset != null)
            {
                DownloadableAsset da = new DownloadableAsset();
                da.FileIdentifier = bia.m_identifier;
                da.FileVersion = bia.m_versionNumber;

                FileSystem.Provider.WriteAllBytes(da.GetPath(), FileSystem.FileType.FileCacheHighImportance, bia.m_asset.bytes);
                LoadAsset(da, false, false);
            }

            // Yields one frame per built-in asset to spread out the file writes and loads.
            yield return null;
        }

        DebugLog.Log("[AVC] Forcibly Unloading built in assets!");

        // in case we have a lot of assets
        foreach (BuiltInAsset bia in m_builtInAssets)
        {
            // Dropping these references lets UnloadUnusedAssets free the TextAsset memory.
            bia.m_asset = null;
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();

        if (OnAnyNewData != null)
        {
            OnAnyNewData();
        }

        // LoadAsset was called with performSaveAfter false above, so the merged list is saved once
        // here.
        SaveAssetList();
    }

    private IEnumerator UpdateCatalogue()
    {
        DebugLog.Log("[AssetVersionCatalogue] Handling built in assets...");
        yield return StartCoroutine(HandleBuiltInAssets());
        Initialised = true;

        DebugLog.Log("[AssetVersionCatalogue] Waiting for game ready...");
		// Waits for downloads to be unpaused and for save data to finish loading before contacting
		// the server.
		while (m_isPaused)
        {
            yield return null;
        }
        while (!Fenlera.Singleton<SaveDataManager>.Instance.IsLoaded())
        {
            yield return null;
        }
		DebugLog.Log("[AssetVersionCatalogue] Game ready - checking for new versions");
		yield return StartCoroutine(CheckForNewVersions());
		DebugLog.Log("[AssetVersionCatalogue] Starting downloads...");
        DoDownloads();
    }

    private IEnumerator AttemptDownloadOf(DownloadableAsset da)
    {
        // Yielding first keeps this coroutine from changing m_toDownload while DoDownloads is
        // still enumerating it. Without it, an empty URL would remove an entry during that foreach
        // and throw.
        yield return null;
        string url = da.GetCorrectURL();
        if (string.IsNullOrEmpty(url))
        {
            if (m_toDownload.Contains(da))
            {
                m_toDownload.Remove(da);
                DebugLog.LogError("[AssetVersionCatalogue] DownloadableAsset missing file (" + da.FileIdentifier + "-" + da.FileVersion + ")");
            }
        }
        else
        {
            DebugLog.Log("[AssetVersionCatalogue] Starting download of: " + url);
            WWW downloader = new WWW(url);
            yield return downloader;

            if (string.IsNullOrEmpty(downloader.error))
            {
                // "DONE" only marks receipt of the bytes; it is replaced below when the asset is
                // still queued.
                da.Status = "DONE";
                while(m_isPaused)
                {
                    yield return null;
                }
                // Bytes are written and loaded only if the asset is still queued.
                if (m_toDownload.Contains(da))
                {
                    DebugLog.Log("[AssetVersionCatalogue] Asset downloaded: " + da.FileIdentifier + " version " + da.FileVersion);
                    FileSystem.Provider.WriteAllBytes(da.GetPath(), FileSystem.FileType.FileCacheHighImportance, downloader.bytes);
                    // The older entry with this identifier is unloaded without saving or
                    // notifying. The following LoadAsset call saves the list and raises
                    // OnAnyNewData.
                    DownloadableAsset toRemove = null;
                    foreach (DownloadableAsset existing in m_cachedAssets)
                    {
                        if (existing.FileIdentifier == da.FileIdentifier)
                        {
                            toRemove = existing;
                        }
                    }

                    if (toRemove != null)
                    {
                        UnloadAsset(toRemove, false, false);
                    }

                    bool loadedAsset = LoadAsset(da, true, true);
                    if (loadedAsset)
                    {
                        da.Status = "Downloaded + Loaded Succcessfully";
                    }
                    else
                    {
                        da.Status = "ERROR! Could not load Asset";
                    }
                }
            }
            else
            {
                // On a failed request nothing is written, and any cached version stays loaded.
                da.Status = "ERROR! - Could not download Asset";
            }
            downloader.Dispose();

            if (m_toDownload.Contains(da))
            {
                m_toDownload.Remove(da);
            }
        }
    }

    /// <summary>
    /// Starts every queued download at once, with no limit on how many run together.
    /// </summary>
    private void DoDownloads()
    {
        DebugLog.Log("[AssetVersionCatalogue] Downloading assets: " + m_toDownload.Count);

        foreach (DownloadableAsset da in m_toDownload)
        {
            StartCoroutine(AttemptDownloadOf(da));
        }
    }

    private void SaveAssetList()
    {
        DebugLog.Log("[AssetVersionCatalogue] Saving Asset List");
        // Writes the whole cached list as indented JSON, in the format InitialLoad reads back.
        FileSystem.Provider.WriteAllText(GetFilename(), FileSystem.FileType.FileCacheHighImportance, JsonConvert.SerializeObject(m_cachedAssets, Formatting.Indented));
    }

    /// <summary>
    /// Returns the first cached asset with this identifier, or null if there is none.
    /// </summary>
    public DownloadableAsset GetAssetFromName(string id)
    {
        foreach (DownloadableAsset da in m_cachedAssets)
        {
            if (da.FileIdentifier == id)
            {
                return da;
            }
        }

        return null;
    }

    /// <summary>
    /// Calls the cloud function "getItemsToDownload". Its result list may mix DownloadableAsset
    /// objects and strings; items of any other type are ignored. On error it only logs, so
    /// m_toDownload keeps its earlier contents.
    /// </summary>
    private IEnumerator CheckForNewVersions()
    {
        DebugLog.Log("[AssetVersionCatalogue] Checking for new data");
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["version"] = VersionUtils.GetVersionFloatingPointNumber();
        parameters["newUser"] = false;
        parameters["gameID"] = m_gameId;

        List<string> cached = new List<string>();
        ParseCloudCallWaiter<List<System.Object>> result = new ParseCloudCallWaiter<List<System.Object>>("getItemsToDownload", parameters);

        while (result.IsDone() == false)
        {
            yield return null;
        }

        DebugLog.Log("[AssetVersionCatalogue] Query complete");
        if (!result.IsError())
        {
            List<System.Object> data = result.GetResult();
                                                           
            List<DownloadableAsset> serverAssets = new List<DownloadableAsset>();
            List<string> filesToDelete = new List<string>();
            foreach (System.Object o in data)
            {
                if (o is DownloadableAsset)
                {
                    serverAssets.Add(o as DownloadableAsset);
                }
                else if (o is string)
                {
                    filesToDelete.Add(o as string);
                }
            }

            m_toDownload.Clear();
            foreach (DownloadableAsset da in serverAssets)
            {
                // A withdrawn or unsupported server entry unloads the cached copy with the same
                // identifier and version, saving the list and notifying.
                if (da.HasBeenWithdrawn() || da.SupportsCurrentVersion() == false)
                {
                    DownloadableAsset compareDA = m_cachedAssets.Find(ca => ca.FileIdentifier == da.FileIdentifier && da.FileVersion == ca.FileVersion);
                    if (compareDA != null)
                    {
                        UnloadAsset(compareDA, true, true);
                    }
                }

                bool download = da.IsValidForCurrentDate() && da.HasBeenWithdrawn() == false && da.SupportsCurrentVersion() && string.IsNullOrEmpty(da.FileIdentifier) == false && string.IsNullOrEmpty(da.GetCorrectURL()) == false;

                // do we already have it downloaded at the same or higher version?
                if (download)
                {
                    // For example, with cached v4 inside its date window: server v3 is skipped, v4
                    // with the same AbTestTag is skipped, and v4 with another tag or v5 is
                    // downloaded. Cached entries outside their date window never block a download.
                    foreach (DownloadableAsset chk in m_cachedAssets)
                    {
                        if (chk.FileIdentifier == da.FileIdentifier && chk.IsValidForCurrentDate())
                        {
                            if (da.FileVersion < chk.FileVersion)
                            {
                                download = false;
                            }
                            else if (da.FileVersion == chk.FileVersion && da.AbTestTag == chk.AbTestTag)
                            {
                                download = false;
                            }
                        }
                    }
                }

                // should we download a new version?
                if (download)
                {
                    DownloadableAsset rem = null;
                    DownloadableAsset add = da;

                    // For example, if v2 is already pending, v3 replaces it. If v3 is pending, v2
                    // or another v3 is not added.
                    foreach (DownloadableAsset pending in m_toDownload)
                    {
                        if (pending.FileIdentifier == da.FileIdentifier)
                        {
                            if (da.FileVersion > pending.FileVersion)
                            {
                                // remove the lower version
                                rem = pending;
                                break;
                            }
                            else
                            {
                                add = null;
                                break;
                            }
                        }
                    }

                    if (rem != null)
                    {
                        m_toDownload.Remove(rem);
                    }

                    if (add != null)
                    {
                        m_toDownload.Add(add);
                    }
                }
            }
        }
        else
        {
            DebugLog.Log("[AssetVersionCatalogue] Parse Query error getting new data...");
        }
    }

    /// <summary>
    /// Returns false and drops the entry, without callbacks or an event, when its file is missing
    /// or its dates are invalid. If a bundle fails to open, the result is also false, but the
    /// cached list is left as it was.
    /// </summary>
    private bool LoadAsset(DownloadableAsset da, bool performSaveAfter, bool callNewData)
    {
        string path = da.GetPath();
        if (!FileSystem.Provider.Exists(path, FileSystem.FileType.FileCacheHighImportance) || !da.IsValidForCurrentDate())
        {
            if (m_cachedAssets.Contains(da))
            {
                m_cachedAssets.Remove(da);
            }

            return false;
        }

        AssetBundle assetBundle = null;

        bool didLoad = true;
        if (da.IsAssetBundle)
        {
            assetBundle = AssetBundle.LoadFromFile( da.GetPath() );

            if (assetBundle == null)
            {
                didLoad = false;
            }
        }

        if (didLoad)
        {
            if (da.IsAssetBundle)
            {
                if (assetBundle != null)
                {
                    // This overwrites any previous bundle for the identifier without unloading it,
                    // so callers unload the old entry first.
                    m_loadedAssetBundles[da.FileIdentifier] = assetBundle;
                }
            }

            if (m_cachedAssets.Contains(da) == false)
            {
                m_cachedAssets.Add(da);

                if (performSaveAfter)
                {
                    // Saving happens before the callback can veto. A vetoed entry may still be
                    // named in the saved list, and the next InitialLoad drops it because its file
                    // is gone.
                    SaveAssetList();
                }
            }

            Func<DownloadableAsset, bool> callback = null;
            m_assetAddedCallBackDictionary.TryGetValue(da.FileIdentifier, out callback);

            if (callback != null)
            {
                // A registered added-callback can veto the load. Returning false deletes the file,
                // drops the entry and unloads its asset bundle.
                didLoad = callback(da);
            }

            if (didLoad == false && string.IsNullOrEmpty(da.GetPath()) == false && FileSystem.Provider.Exists(da.GetPath(), FileSystem.FileType.FileCacheHighImportance))
            {
                // we failed to load for some reason, free up space.
                FileSystem.Provider.Delete(da.GetPath(), FileSystem.FileType.FileCacheHighImportance);
                m_cachedAssets.Remove(da);
                if (assetBundle != null)
                {
                    assetBundle.Unload(false);
                    m_loadedAssetBundles.Remove(da.FileIdentifier);
                }
            }

            if (OnAnyNewData != null && callNewData)
            {
                OnAnyNewData();
            }
        }
        else
        {
            DebugLog.LogError("[AssetVersionCatalogue] Error Loading AssetBundle: " + da.GetPath());
        }

        // Runs on every call that gets past the missing-file check, including failed loads.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();

        return didLoad;
    }

    /// <summary>
    /// Unload(false) frees the bundle but keeps objects already loaded from it alive. The file
    /// itself stays on disk, and the removed callback's result is not used.
    /// </summary>
    private void UnloadAsset(DownloadableAsset asset, bool performSaveAfter, bool callNewData)
    {
        if (asset.IsAssetBundle)
        {
            if (m_loadedAssetBundles.ContainsKey(asset.FileIdentifier))
            {
                m_loadedAssetBundles[asset.FileIdentifier].Unload(false);
                m_loadedAssetBundles.Remove(asset.FileIdentifier);
            }
        }

        m_cachedAssets.Remove(asset);

        if (performSaveAfter)
        {
            SaveAssetList();
        }

        bool callbackResult = true;
        Func<DownloadableAsset, bool> callback = null;
        m_assetRemovedCallBackDictionary.TryGetValue(asset.FileIdentifier, out callback);

        if (callback != null)
        {
            callbackResult = callback(asset);
        }

        if (OnAnyNewData != null && callNewData)
        {
            OnAnyNewData();
        }
    }
}    
