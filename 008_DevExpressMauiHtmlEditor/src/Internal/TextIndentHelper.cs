/*
 * Treats HtmlTextIndent as an integer level kept between 0 and 8. The helpers step one level at a
 * time, cast between the enum and int, and clamp nullable input into range.
 */
namespace DevExpress.Maui.HtmlEditor.Internal {
    public static class TextIndentHelper {
        public static int IncreaseIndent(HtmlTextIndent textIndent) {
            // Capped at 8, e.g. 3 becomes 4 and 8 stays 8.
            return Math.Min((int)textIndent + 1, 8);
        }

        public static int DecreaseIndent(HtmlTextIndent textIndent) {
            // Floored at 0, e.g. 0 stays 0.
            return Math.Max((int)textIndent - 1, 0);
        }

        public static int FromEnum(HtmlTextIndent indent) {
            return (int)indent;
        }

        /// <summary>
        /// Null yields None, and out-of-range values are clamped before the cast, e.g. 12 gives 8
        /// and -2 gives 0.
        /// </summary>
        public static HtmlTextIndent ToEnum(int? indent) {
            if (indent == null) {
                return HtmlTextIndent.None;
            }
            return (HtmlTextIndent)Math.Max(0, Math.Min(indent.Value, 8));
        }
    }
}
