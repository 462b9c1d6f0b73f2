/*
 * Maps between the nullable HtmlSelectionRange and RangeInfo. Start maps to Index, Length is
 * copied unchanged, and null stays null in both directions.
 */
namespace DevExpress.Maui.HtmlEditor.Internal {
    public static class RangeInfoConvert {
        public static RangeInfo FromRange(HtmlSelectionRange? range) {
            if (range == null)
                return null;
            else
                return new RangeInfo() { Index = range.Value.Start, Length = range.Value.Length };
        }

        /// <summary>
        /// Builds a RangeInfo from raw numbers without checking signs or bounds.
        /// </summary>
        public static RangeInfo FromRange(int start, int length) {
            return new RangeInfo() { Index = start, Length = length };
        }

        public static HtmlSelectionRange? ToRange(RangeInfo range) {
            if (range == null)
                return null;
            return new HtmlSelectionRange(range.Index, range.Length);
        }
    }
}
