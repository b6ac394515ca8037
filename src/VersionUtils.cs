using UnityEngine;

public static class VersionUtils
{
    /// <summary>
    /// Each part after the first takes two decimal places: "1.2.3" gives 1.0203, so 1.10 sorts
    /// above 1.9. A part that is not a number counts as 0.
    /// </summary>
    public static float GetVersionFloatingPointNumber()
    {
        double version = 0.0;
        double scale = 1.0;
        foreach (string part in Application.version.Split('.'))
        {
            int number;
            int.TryParse(part, out number);
            version += number * scale;
            scale /= 100.0;
        }
        return (float)version;
    }
}
