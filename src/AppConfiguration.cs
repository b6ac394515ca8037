/*
 * Holds a string-keyed table of configuration entries and reads values back as string, int, float
 * or bool. LoadAppConfiguration replaces the whole table with a copy of the given dictionary and
 * marks the object initialised. Every typed getter goes through GetConfigurationString, which logs
 * a warning and returns null for a missing key or an empty value. Each typed getter turns that
 * null, or a value it cannot parse, into a null result instead of throwing.
 */
using System;
using System.Collections.Generic;

public class AppConfiguration : Fenlera.Singleton<AppConfiguration>
{
    private bool m_initialised = false;
    public bool Initialised { get { return m_initialised; } }

    private Dictionary<string, EligibilityConclusionString> m_appConfig = new Dictionary<string, EligibilityConclusionString>();

    public void LoadAppConfiguration(Dictionary<string, EligibilityConclusionString> conclusionNode)
    {
        // A fresh dictionary on each load stops keys from an earlier load from surviving. A null
        // argument leaves the table empty but still marks it initialised.
        m_appConfig = new Dictionary<string, EligibilityConclusionString>();
        if (conclusionNode != null)
        {
            foreach (var entry in conclusionNode)
            {
                // Only the key set is copied; the entry objects are shared with the caller's
                // dictionary.
                m_appConfig[entry.Key] = entry.Value;
            }
        }

        m_initialised = true;
    }

    public bool ContainsConfigurationValue(string configKey)
    {
        EligibilityConclusionString value = null;
        // TryGetValue leaves value null for a missing key. A null key throws ArgumentNullException
        // from Dictionary.
        m_appConfig.TryGetValue(configKey, out value);

        // A key whose entry holds an empty value counts as absent, the same rule
        // GetConfigurationString applies.
        return (value != null && !string.IsNullOrEmpty(value.GetValue()));
    }

    public string GetConfigurationString(string configKey)
    {
        EligibilityConclusionString value = null;
        m_appConfig.TryGetValue(configKey, out value);
        if (value == null || string.IsNullOrEmpty(value.GetValue()))
        {
            DebugLog.LogWarning("Could not retrieve configuration value for key: " + configKey);
            return null;
        }

        return value.GetValue();
    }

    public int? GetConfigurationInteger(string configKey)
    {
        var value = GetConfigurationString(configKey);
        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                // "12" gives 12; "1.5", "abc" or a number beyond the int range throws, and the
                // catch returns null.
                int result = int.Parse(value);
                return result;
            }
            catch
            {
                return null;
            }
        }

        return null;
    }

    public float? GetConfigurationFloat(string configKey)
    {
        var value = GetConfigurationString(configKey);
        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                // The config text uses a dot decimal, so it is read the same under any device
                // locale.
                float result = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                return result;
            }
            catch
            {
                return null;
            }
        }

        return null;
    }

    public bool? GetConfigurationBool(string configKey)
    {
        var value = GetConfigurationString(configKey);
        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                // The match ignores case, so "True" gives true and "FALSE" gives false, while
                // "yes" or "1" fall through to null.
                var trueValue = value.ToLower().CompareTo("true") == 0;
                var falseValue = value.ToLower().CompareTo("false") == 0;

                var validBool = trueValue || falseValue;
                if (validBool)
                {
                    return trueValue;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        return null;
    }
}
