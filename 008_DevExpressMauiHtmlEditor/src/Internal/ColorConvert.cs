/*
 * Converts between HTML color strings and MAUI Color values in both directions. FromHtml tries a
 * fixed order of cases: keywords first, then short and long hex, then the LightGrey spelling, and
 * finally the type converter registered for Color. ToHtml turns null back into "Auto", so a null
 * color and the "auto" keyword map to each other.
 */
using System.ComponentModel;

namespace DevExpress.Maui.HtmlEditor.Internal {
    public static class ColorConvert {
        public static Microsoft.Maui.Graphics.Color FromHtml(string htmlColor) {
            // "auto" yields null, meaning no explicit color; null or empty input also ends as
            // null.
            if (string.Equals(htmlColor, "auto", StringComparison.OrdinalIgnoreCase))
                return null;
            if (string.Equals(htmlColor, "NoColor", StringComparison.OrdinalIgnoreCase))
                return Microsoft.Maui.Graphics.Colors.Transparent;
            Microsoft.Maui.Graphics.Color color = null;
            if (htmlColor == null || htmlColor.Length == 0)
                return color;
            // Only '#' strings of exactly 4 or 7 characters are parsed here; other lengths fall
            // through to the type converter. Non-hex digits make Convert.ToInt32 throw
            // FormatException.
            if (htmlColor[0] == '#' && (htmlColor.Length == 7 || htmlColor.Length == 4)) {
                if (htmlColor.Length == 7)
                    color = Microsoft.Maui.Graphics.Color.FromRgb(Convert.ToInt32(htmlColor.Substring(1, 2), 16), Convert.ToInt32(htmlColor.Substring(3, 2), 16), Convert.ToInt32(htmlColor.Substring(5, 2), 16));
                else {
                    // Each short-form digit is doubled, e.g. "#f80" becomes "ff", "88", "00",
                    // which gives RGB 255, 136, 0.
                    string ch1 = char.ToString(htmlColor[1]);
                    string ch2 = char.ToString(htmlColor[2]);
                    string ch3 = char.ToString(htmlColor[3]);
                    color = Microsoft.Maui.Graphics.Color.FromRgb(Convert.ToInt32(ch1 + ch1, 16), Convert.ToInt32(ch2 + ch2, 16), Convert.ToInt32(ch3 + ch3, 16));
                }
            }
            // The "LightGrey" spelling is matched by hand and mapped to Colors.LightGray before
            // the generic converter runs.
            if (color == null && string.Equals(htmlColor, "LightGrey", StringComparison.OrdinalIgnoreCase))
                color = Microsoft.Maui.Graphics.Colors.LightGray;
            // Any string still unresolved goes to the registered converter, and the cast assumes
            // that converter returns a Color.
            if (color == null)
                color = (Microsoft.Maui.Graphics.Color)TypeDescriptor.GetConverter(typeof(Microsoft.Maui.Graphics.Color)).ConvertFromString(htmlColor);
            return color;
        }

        public static string ToHtml(Microsoft.Maui.Graphics.Color c) {
            if (c == null)
                return "Auto";
            return c.ToHex();
        }
    }
}
