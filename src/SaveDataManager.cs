/*
 * Loads the player's save model from a JSON file in persistent storage at startup and writes it
 * back on request. Awake sets the file path and registers with the system loader, which must
 * happen before StartLoad. A missing file yields a fresh model.
 */
using Fenlera;
using Newtonsoft.Json;

public class SaveDataManager : Singleton<SaveDataManager>, LoadableSystem
{
    private bool m_isLoaded;

    public SaveDataModel m_localData;

    //Persistent paths
    private static string s_localProgressModelPath;

    /////////////Accessors

    public SaveDataModel GetSaveData()
    {
        return m_localData;
    }

    /// <summary>
    /// Overwrites the whole file with the current model on each call.
    /// </summary>
    public void Save()
    {
        string serializedData = JsonConvert.SerializeObject( m_localData );
        FileSystem.Provider.WriteAllText( s_localProgressModelPath , FileSystem.FileType.SaveData , serializedData );
    }

    private void Awake()
    {
        s_localProgressModelPath = DataPathResolver.persistentDataPath + "/ProgressModel.json";

        Singleton<SystemLoader>.Instance.RegisterLoadable( this , "SaveDataManager" );
    }

    public bool IsLoaded()
    {
        return m_isLoaded;
    }

    public void StartLoad()
    {
        if( FileSystem.Provider.Exists( s_localProgressModelPath , FileSystem.FileType.SaveData ) )
        {
            string serializedModel = FileSystem.Provider.ReadAllText( s_localProgressModelPath , FileSystem.FileType.SaveData );
            m_localData = JsonConvert.DeserializeObject<SaveDataModel>( serializedModel );
        }
        else
        {
            m_localData = new SaveDataModel();
        }


        m_isLoaded = true;
    }

    /// <summary>
    /// Returns no dependencies, so the loader can start this system without waiting on others.
    /// </summary>
    public LoadableSystem[] GetDependencies()
    {
        return new LoadableSystem[] { };
    }
}
