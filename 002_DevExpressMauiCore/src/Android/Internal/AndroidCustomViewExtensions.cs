/*
 * Extension helpers for Android MAUI views. They convert a MAUI font to an Android typeface
 * through the element's font manager, a bool to a boxed Java boolean, MAUI colors to Android
 * colors, and Android pixel coordinates to MAUI points in device-independent units.
 */
namespace DevExpress.Maui.Core.Android.Internal;

using System;
using AColor = global::Android.Graphics.Color;
using AFont = global::Android.Graphics.Typeface;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;

static class AndroidCustomViewExtensions {
    internal static AFont ConvertToTypeface(this Microsoft.Maui.Font font, Element element) {
        return font.ToTypeface(DevExpress.Maui.Core.Internal.ViewHelper.GetFontManager(element));
    }
}
static class NativeConverter {
    internal static Java.Lang.Boolean ToNative(this bool value) {
        return value ? Java.Lang.Boolean.True : Java.Lang.Boolean.False;
    }
}
static class DXColorExtensions {
    public static AColor ToAndroidIconColorDX(this Color xfColor) {
        // DXColor.Transparent is matched before conversion and mapped straight to the Android
        // transparent constant.
        if(Equals(xfColor, DevExpress.Maui.Core.Internal.DXColor.Transparent)) return AColor.Transparent; 
        return xfColor.ToPlatform(EmptyColor); 
    }
    public static AColor ToAndroidColor(this Color color) {
        return color.ToPlatform(EmptyColor); 
    }
    /// <summary>
    /// Fallback passed to ToPlatform, which returns it when the MAUI color is null: white with zero
    /// alpha.
    /// </summary>
    internal static readonly Color EmptyColor = new Color(1f, 1f, 1f, 0.0f);
}
static class NativeToMauiExstensions {
    /// <summary>
    /// FromPixels divides by the display density, so at density 2 a touch at pixel (200, 100)
    /// becomes point (100, 50).
    /// </summary>
    public static Microsoft.Maui.Graphics.Point ToMaui(this global::Android.Content.Context context, int x, int y) {
        return new Microsoft.Maui.Graphics.Point(context.FromPixels(x), context.FromPixels(y));
    }
    public static Microsoft.Maui.Graphics.Point ToMaui(this global::Android.Content.Context context, float x, float y) {
        return new Microsoft.Maui.Graphics.Point(context.FromPixels(x), context.FromPixels(y));
    }
    public static Microsoft.Maui.Graphics.Point ToMauiPosition(this global::Android.Content.Context context, global::Android.Views.MotionEvent e) {
        return context.ToMaui(e.GetX(), e.GetY());
    }
}
