/*
 * Holds a line height as a value with an optional unit, where -1 marks Empty and -2 marks Normal,
 * and conversion to text goes through LineHeightConverter.
 */
using System.ComponentModel;
using DevExpress.Maui.HtmlEditor.Internal;
namespace DevExpress.Maui.HtmlEditor;

[TypeConverter(typeof(LineHeightConverter))]
public readonly record struct HtmlLineHeight(double Value, HtmlSizeUnit? Unit) {
    public static readonly HtmlLineHeight Empty = new HtmlLineHeight(-1, HtmlSizeUnit.Points);
    public static readonly HtmlLineHeight Normal = new HtmlLineHeight(-2, HtmlSizeUnit.Points);
    /// <summary>
    /// A bare number converts with a null unit, so 1.5 becomes (1.5, null) and no unit is given.
    /// </summary>
    public static implicit operator HtmlLineHeight(double value) =>
        new HtmlLineHeight(value, null);
    public HtmlLineHeight() : this(-1, HtmlSizeUnit.Points) {
    }
    public bool IsEmpty => Value == -1;
    public override string ToString() {
        return LineHeightConverter.ToString(this);
    }
}
