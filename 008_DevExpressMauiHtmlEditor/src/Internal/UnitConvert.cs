/*
 * Parses CSS-style size strings such as "12px" into a value and unit pair, and formats a pair back
 * into such a string. The unit table below drives both directions, and any unit missing from it
 * makes either method return null.
 */
namespace DevExpress.Maui.HtmlEditor.Internal {
    public static class UnitConvert {
        /// <summary>
        /// Suffixes are matched case-insensitively at the end of the string. None is a suffix of
        /// another, so at most one matches.
        /// </summary>
        static Dictionary<HtmlSizeUnit, string> UnitPatternList = new Dictionary<HtmlSizeUnit, string> {
            { HtmlSizeUnit.Points, "pt" },
            { HtmlSizeUnit.Pixels, "px" },
            { HtmlSizeUnit.Inches, "in" },
            { HtmlSizeUnit.Millimeters, "mm" },
            { HtmlSizeUnit.Centimeters, "cm" },
            { HtmlSizeUnit.Picas, "pc" },
            { HtmlSizeUnit.Percent, "%" },
        };

        public static (double value, HtmlSizeUnit unit)? FromString(string stringValue) {
            HtmlSizeUnit? sourceUnitType = null;
            string valueString = null;
            if (string.IsNullOrEmpty(stringValue))
                return null;
            foreach (var item in UnitPatternList) {
                if (stringValue.EndsWith(item.Value, StringComparison.InvariantCultureIgnoreCase)) {
                    sourceUnitType = item.Key;
                    // Strips the suffix, e.g. "12.5PX" leaves "12.5" with unit Pixels.
                    valueString = stringValue.Substring(0, stringValue.Length - item.Value.Length);
                }
            }
            // Parsing uses the invariant culture, so the decimal separator is always a dot as in
            // CSS.
            bool parseSucceeded = double.TryParse(valueString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value);
            // With no suffix matched, valueString is null and parsing fails, so "12" or "auto"
            // return null. NumberStyles.Float allows trailing spaces, so "12 px" still parses to
            // 12 Pixels.
            if (sourceUnitType != null && parseSucceeded)
                return (value, sourceUnitType.Value);
            return null;
        }

        public static string ToString(double value, HtmlSizeUnit unit) {
            // Known units format as value plus suffix, e.g. (12.5, Pixels) gives "12.5px".
            if (UnitPatternList.TryGetValue(unit, out var pattern)) {
                // Formatting also uses the invariant culture, so the output round-trips through
                // FromString on any device.
                return $"{value.ToString(System.Globalization.CultureInfo.InvariantCulture)}{pattern}";
            }
            return null;
        }
    }
}
