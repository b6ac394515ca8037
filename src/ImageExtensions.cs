/*
 * Changes only the alpha of a RawImage or Image color and keeps its RGB, by copying the struct,
 * editing it and assigning it back.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ImageExtensions
{
    public static void SetAlpha(this RawImage image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;

        image.color = color;
    }
    
    public static void SetAlpha(this Image image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;

        image.color = color;
    }
}
