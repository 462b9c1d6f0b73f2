/*
 * Immutable holder for a hyperlink's text, target URL and selection range, any of which may be
 * null.
 */
using System;
using DevExpress.Maui.HtmlEditor.Internal;
namespace DevExpress.Maui.HtmlEditor;
public class HtmlHyperlink {
    public HtmlHyperlink(string? text, string? url, HtmlSelectionRange? range) {
        Text = text;
        Url = url;
        Range = range;
    }
    public string? Text { get; }
    public string? Url { get; }
    public HtmlSelectionRange? Range { get; }
}
