using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Fenlera;

/// <summary>
/// Boots the game from the first scene: loads the settings, waits for the systems to load, then
/// opens the saved current world.
/// </summary>
public class InitialSceneLoader : MonoBehaviour
{
    // JSON text assets: an object of configuration key to value, and a list of IAPOfferType.
    private const string appConfigurationPath = "Settings/AppConfiguration";
    private const string iapOffersPath = "Settings/IAPOffers";

    public static bool BootedWithInitialScene;

    private void Awake()
    {
        BootedWithInitialScene = true;
        // The managers under this root live for the whole run; loading a world scene keeps them.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The configuration is loaded before the wait, so it is there for anything that waits for
    /// SystemLoader too.
    /// </summary>
    private IEnumerator Start()
    {
        LoadSettings();

        while (!Singleton<SystemLoader>.Instance.IsInitialised())
        {
            yield return null;
        }

        // Once every world is complete the index points past the last one, which opens again.
        int worldIndex = Singleton<SaveDataManager>.Instance.GetSaveData().GetCurrentWorldIndex();
        Singleton<WorldLoader>.Instance.LoadWorld(Mathf.Min(worldIndex, Singleton<GameData>.Instance.GetWorldCount() - 1));
    }

    // The board test scene loads the same settings.
    public static void LoadSettings()
    {
        var configuration = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>(appConfigurationPath).text);
        var conclusions = new Dictionary<string, EligibilityConclusionString>();
        foreach (var pair in configuration)
        {
            conclusions[pair.Key] = new EligibilityConclusionString(pair.Value);
        }
        Singleton<AppConfiguration>.Instance.LoadAppConfiguration(conclusions);

        Singleton<IAPOffers>.Instance.SetUpFromJson(JsonConvert.DeserializeObject<List<IAPOfferType>>(Resources.Load<TextAsset>(iapOffersPath).text));
    }
}
