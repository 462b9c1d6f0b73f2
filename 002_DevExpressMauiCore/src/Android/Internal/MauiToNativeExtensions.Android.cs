/*
 * Converts MAUI corner radii and thicknesses from device-independent units to Android pixels, one
 * value at a time through ToPixels, and returns them as named tuples.
 */
using Android.Content;
using Android.Content.Res;
using Microsoft.Maui;
using Microsoft.Maui.Platform;

namespace DevExpress.Maui.Core.Android.Internal;

public static class AndroidExtensions {
    /// <summary>
    /// Each corner is scaled by the context's density, so a radius of 8 at density 3 becomes 24
    /// pixels.
    /// </summary>
    public static (float TopLeft, float TopRight, float BottomLeft, float BottomRight) ToPixelsCornerRadius(this Context c, CornerRadius cornerRadius) {
        float topLeft = c.ToPixels(cornerRadius.TopLeft);
        float topRight = c.ToPixels(cornerRadius.TopRight);
        float bottomLeft = c.ToPixels(cornerRadius.BottomLeft);
        float bottomRight = c.ToPixels(cornerRadius.BottomRight);
        return (topLeft, topRight, bottomLeft, bottomRight);
    }
    /// <summary>
    /// The sides are scaled the same way and returned in left, top, right, bottom order.
    /// </summary>
    public static (float Left, float Top, float Right, float Bottom) ToPixelsThickness(this Context c, Thickness thickness) {
        float left = c.ToPixels(thickness.Left);
        float top = c.ToPixels(thickness.Top);
        float right = c.ToPixels(thickness.Right);
        float bottom = c.ToPixels(thickness.Bottom);
        return (left, top, right, bottom);
    }
}
