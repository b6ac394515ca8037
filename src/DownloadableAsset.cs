using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Parse;

/// <summary>
/// One entry of the server's asset catalogue. Each property is stored in the ParseObject under
/// its own name, both in entries from the cloud function and in the saved asset list.
/// </summary>
[ParseClassName("DownloadableAsset")]
[JsonObject(MemberSerialization.OptIn)]
public class DownloadableAsset : ParseObject
{
    [JsonProperty] public string FileIdentifier { get { return Field<string>(null); } set { SetField(value); } }
    [JsonProperty] public int FileVersion { get { return Field(0); } set { SetField(value); } }
    [JsonProperty] public string AbTestTag { get { return Field<string>(null); } set { SetField(value); } }
    // Download progress on this device, not from the server.
    [JsonProperty] public string Status { get { return Field<string>(null); } set { SetField(value); } }
    [JsonProperty] public bool IsAssetBundle { get { return Field(false); } set { SetField(value); } }
    [JsonProperty] public string URL { get { return Field<string>(null); } set { SetField(value); } }
    [JsonProperty] public string AndroidURL { get { return Field<string>(null); } set { SetField(value); } }
    [JsonProperty] public bool Withdrawn { get { return Field(false); } set { SetField(value); } }
    // App versions as VersionUtils gives them; 0 means no limit.
    [JsonProperty] public float MinVersion { get { return Field(0f); } set { SetField(value); } }
    [JsonProperty] public float MaxVersion { get { return Field(0f); } set { SetField(value); } }
    [JsonProperty] public DateTime StartDate { get { return Field(DateTime.MinValue); } set { SetField(value); } }
    [JsonProperty] public DateTime EndDate { get { return Field(DateTime.MaxValue); } set { SetField(value); } }

    /// <summary>
    /// Every version of an identifier shares the "_VER_" naming that ClearUpOldData looks for.
    /// </summary>
    public string GetPath()
    {
        return DataPathResolver.persistentDataPath + "/" + FileIdentifier + "_VER_" + FileVersion;
    }

    public string GetCorrectURL()
    {
#if UNITY_ANDROID
        if (!string.IsNullOrEmpty(AndroidURL))
        {
            return AndroidURL;
        }
#endif
        return URL;
    }

    public bool HasBeenWithdrawn()
    {
        return Withdrawn;
    }

    public bool SupportsCurrentVersion()
    {
        float version = VersionUtils.GetVersionFloatingPointNumber();
        return version >= MinVersion && (MaxVersion <= 0f || version <= MaxVersion);
    }

    public bool IsValidForCurrentDate()
    {
        DateTime now = DateTime.UtcNow;
        return StartDate.ToUniversalTime() <= now && now <= EndDate.ToUniversalTime();
    }

    private T Field<T>(T fallback, [CallerMemberName] string key = null)
    {
        if (!ContainsKey(key) || this[key] == null)
        {
            return fallback;
        }
        return (T)Convert.ChangeType(this[key], typeof(T), CultureInfo.InvariantCulture);
    }

    private void SetField(object value, [CallerMemberName] string key = null)
    {
        this[key] = value;
    }
}
