/*
 * Steps an HtmlFontSize one notch up or down. Named sizes (IsInternal) move along a fixed ordered
 * list and stop at either end. Sizes with a numeric value and unit get a per-unit step added or
 * subtracted, then are clamped to a floor of 0 and, for percent, a cap of 100. Empty sizes are
 * returned unchanged.
 */
namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// Provides helper methods for manipulating HTML font sizes, including increasing and decreasing font sizes based on predefined increments and unit types.
    /// </summary>
    public static class FontSizeHelper {
        /// <summary>
        /// Step per unit, e.g. 12pt becomes 14pt and 0.5in becomes 0.51in. A unit missing from this
        /// table makes the indexer lookup throw KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<HtmlSizeUnit, double> FontSizeIncrement = new Dictionary<HtmlSizeUnit, double> {
            { HtmlSizeUnit.Points, 2 },
            { HtmlSizeUnit.Pixels, 2 },
            { HtmlSizeUnit.Inches, 0.01 },
            { HtmlSizeUnit.Millimeters, 1 },
            { HtmlSizeUnit.Centimeters, 0.1 },
            { HtmlSizeUnit.Picas, 0.1 },
            { HtmlSizeUnit.Percent, 5 }
        };

        /// <summary>
        /// List position is the step order, smallest first; Smaller and Larger sit between the
        /// fixed keywords. IndexOf finds entries with HtmlFontSize's default equality.
        /// </summary>
        static readonly List<HtmlFontSize> DefaultFontSizes = [
            HtmlFontSize.XXSmall,
            HtmlFontSize.XSmall,
            HtmlFontSize.Smaller,
            HtmlFontSize.Small,
            HtmlFontSize.Medium,
            HtmlFontSize.Large,
            HtmlFontSize.Larger,
            HtmlFontSize.XLarge,
            HtmlFontSize.XXLarge
        ];

        public static HtmlFontSize IncreaseFontSize(HtmlFontSize fontSize) {
            if (fontSize.IsEmpty) return fontSize;
            if (fontSize.IsInternal) {
                int index = DefaultFontSizes.IndexOf(fontSize);
                // An internal size not found in the list jumps to XXSmall instead of to a
                // neighbour.
                if (index < 0) return DefaultFontSizes[0];
                // XXLarge is the top and stays where it is.
                if (index == DefaultFontSizes.Count - 1) return DefaultFontSizes[index];
                return DefaultFontSizes[index + 1];
            } else {
                double newValue = fontSize.Value + FontSizeIncrement[fontSize.Unit];
                // Percent is capped at 100, e.g. 98% + 5 = 103, which becomes 100%.
                if (fontSize.Unit == HtmlSizeUnit.Percent && newValue > 100) newValue = 100;
                if (newValue < 0) newValue = 0;
                return new HtmlFontSize(newValue, fontSize.Unit);
            }
        }

        public static HtmlFontSize DecreaseFontSize(HtmlFontSize fontSize) {
            if (fontSize.IsEmpty) return fontSize;
            if (fontSize.IsInternal) {
                int index = DefaultFontSizes.IndexOf(fontSize);
                // An unknown size, or XXSmall itself, yields XXSmall.
                if (index <= 0) return DefaultFontSizes[0];
                return DefaultFontSizes[index - 1];
            } else {
                double newValue = fontSize.Value - FontSizeIncrement[fontSize.Unit];
                // The cap also applies when decreasing, so 150% - 5 = 145 ends as 100%.
                if (fontSize.Unit == HtmlSizeUnit.Percent && newValue > 100) newValue = 100;
                // Floor at zero, e.g. 0.05cm - 0.1 = -0.05, which becomes 0cm.
                if (newValue < 0) newValue = 0;
                return new HtmlFontSize(newValue, fontSize.Unit);
            }
        }
    }
}
