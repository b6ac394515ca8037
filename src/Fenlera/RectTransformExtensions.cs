using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// RectTransform extension methods.
    /// </summary>
    public static class RectTransformExtensions
    {
        /// <summary>
        /// Gets the size of the rect transform by keep checking  via multiple parent object by checking 
        /// to see is parent isn't null and checking 
        /// if the anchor miny and max x not equals to eachother,
        /// so it could start adding all offset amax.x and min.x to width + 
        /// heights
        /// then set it to the transform of the object.
        /// </summary>
        /// <returns>Real size of the rect transform in Vector2 form.</returns>
        /// <param name="transform">Transform.</param>
        public static Vector2 GetRealSizeForRectTransform(this RectTransform transform)
        {
            // Example: a child stretched on x with offsetMin.x 10 and offsetMax.x -10, under a
            // fixed 300 wide parent, gives 300 - 20 = 280.
            float width = 0;
            float height = 0;
            RectTransform t = transform;

            // Climbs while the x anchors stretch, adding each offset difference. Stops at the
            // first fixed-width rect or at the root, then adds its sizeDelta.
            while (t.parent != null && t.anchorMin.x != t.anchorMax.x)
            {
                width += (t.offsetMax.x - t.offsetMin.x);
                t = (t.parent as RectTransform);
            }

            width += t.sizeDelta.x;

            t = transform;

            // Same walk for height, using the y anchors.
            while (t.parent != null && t.anchorMin.y != t.anchorMax.y)
            {
                height += (t.offsetMax.y - t.offsetMin.y);
                t = (t.parent as RectTransform);
            }

            height += t.sizeDelta.y;

            return new Vector2(width, height);
        }
    }
}
