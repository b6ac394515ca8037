/*
 * A Unity PropertyAttribute with no data of its own; it only tags a field.
 */
using UnityEngine;

public class ConfigurationKey : PropertyAttribute
{
    public ConfigurationKey()
    {
    }
}
