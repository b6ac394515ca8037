using System;
using UnityEngine;

/// <summary>
/// Class for helpers to convert to and from unity color32
/// </summary>
public static class ColorHelper
{
    /// <summary>
    /// Converts Hex to Rgb.
    /// </summary>
    /// <returns>The color32 in Color32 form.</returns>
    /// <param name="hex">Hex color.</param>
    /// <exception cref="InvalidOperationException"></exception>
    public static Color32 HexToColor(string hex)
    {
        // Accepts only "RRGGBB", "#RRGGBB" or "0xRRGGBB". Anything else throws.
        if(!IsHexColorValid(hex))
            throw new InvalidOperationException("Invalid hex");

        if(hex.StartsWith("#")) hex = hex.Remove(0, 1);
        else if(hex.StartsWith("0x")) hex = hex.Remove(0, 2);
        var style = System.Globalization.NumberStyles.HexNumber;

        // Wrong characters at a valid length make byte.Parse throw FormatException. "#FF8000"
        // gives 255, 128, 0.
        var r = byte.Parse(hex.Substring(0, 2), style);
        var g = byte.Parse(hex.Substring(2, 2), style);
        var b = byte.Parse(hex.Substring(4, 2), style);

        // Alpha is always 255; forms carrying an alpha value fail the length check.
        var unityColor = new Color32(r, g, b, 255);

        return unityColor;
    }

    public static bool IsHexColorValid(string hex)
    {
        return !string.IsNullOrEmpty(hex) && ((hex.Length == 6) || (hex.StartsWith("#") && (hex.Length == 7)) || (hex.StartsWith("0x") && (hex.Length == 8)));
    }
}
