using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core.Internal {
    public static class ColorExtensions {
        /// <summary>
        /// The same colour with its alpha replaced (not multiplied) by the given value.
        /// </summary>
        public static Color OverrideAlpha(this Color color, double alpha) {
            return color.WithAlpha((float)alpha);
        }
        /// <summary>
        /// The colour seen when overlay is painted over color (source-over compositing); a
        /// translucent overlay tints the colour, an opaque one replaces it.
        /// </summary>
        public static Color Overlay(this Color color, Color overlay) {
            float a = overlay.Alpha + color.Alpha * (1 - overlay.Alpha);
            if(a == 0) return Colors.Transparent;
            float Mix(float over, float under) => (over * overlay.Alpha + under * color.Alpha * (1 - overlay.Alpha)) / a;
            return new Color(Mix(overlay.Red, color.Red), Mix(overlay.Green, color.Green), Mix(overlay.Blue, color.Blue), a);
        }
    }
}
