/*
 * Holds a width or height as a value plus a unit, with -1 as the Empty marker and conversion to
 * text through HtmlSizeConverter.
 */
using System.ComponentModel;
using DevExpress.Maui.HtmlEditor.Internal;
namespace DevExpress.Maui.HtmlEditor;

[TypeConverter(typeof(HtmlSizeConverter))]
public readonly record struct HtmlSize(double Value, HtmlSizeUnit Unit) {
    public static readonly HtmlSize Empty = new HtmlSize(-1, HtmlSizeUnit.Points);
    public bool IsEmpty => Value == -1;
    public override string ToString() {
        return HtmlSizeConverter.ToString(this);
    }
}
