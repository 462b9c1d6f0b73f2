/*
 * A text selection given as a start offset and a length.
 */
namespace DevExpress.Maui.HtmlEditor;

public record struct HtmlSelectionRange(int Start, int Length) {
    public static readonly HtmlSelectionRange Empty = new HtmlSelectionRange(0, 0);
}
