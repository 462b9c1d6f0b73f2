/*
 * Holds an HTML font size as a value plus a unit, where negative values are codes for the keyword
 * sizes and for an empty marker rather than real measurements. Conversion to and from text goes
 * through HtmlFontSizeConverter, both through the TypeConverter attribute and in ToString.
 */
using System.ComponentModel;
using DevExpress.Maui.HtmlEditor.Internal;
namespace DevExpress.Maui.HtmlEditor;

[TypeConverter(typeof(HtmlFontSizeConverter))]
public readonly record struct HtmlFontSize(double Value = HtmlFontSize.Const.Medium, HtmlSizeUnit Unit = HtmlSizeUnit.Points) {
    public static readonly HtmlFontSize Medium = new HtmlFontSize(Const.Medium, HtmlSizeUnit.Points);
    public static readonly HtmlFontSize Small = new HtmlFontSize(Const.Small, HtmlSizeUnit.Points);
    public static readonly HtmlFontSize XSmall = new HtmlFontSize(Const.XSmall, HtmlSizeUnit.Points);
    public static readonly HtmlFontSize XXSmall = new HtmlFontSize(Const.XXSmall, HtmlSizeUnit.Points);
    public static readonly HtmlFontSize Large = new HtmlFontSize(Const.Large, HtmlSizeUnit.Points);
    public static readonly HtmlFontSize XLarge = new HtmlFontSize(Const.XLarge, HtmlSizeUnit.Points);
    public static readonly HtmlFontSize XXLarge = new HtmlFontSize(Const.XXLarge, HtmlSizeUnit.Points);
    public static readonly HtmlFontSize Smaller = new HtmlFontSize(Const.Smaller, HtmlSizeUnit.Points);
    public static readonly HtmlFontSize Larger = new HtmlFontSize(Const.Larger, HtmlSizeUnit.Points);
    public static readonly HtmlFontSize Empty = new HtmlFontSize(Const.Empty, HtmlSizeUnit.Points);
    /// <summary>
    /// The explicit chain is needed because, without it, new HtmlFontSize() on this struct would
    /// give Value 0 rather than the Medium code.
    /// </summary>
    public HtmlFontSize() : this(Const.Medium, HtmlSizeUnit.Points) {
    }
    /// <summary>
    /// All presets, Empty included, are negative, so a caller's own negative value cannot be told
    /// apart from a preset.
    /// </summary>
    internal bool IsInternal => Value < 0;
    public bool IsEmpty => Value == Const.Empty;
    public override string ToString() {
        return HtmlFontSizeConverter.ToString(this);
    }
    static class Const {
        public const double Empty = -10;
        public const double Medium = -1;
        public const double Small = -2;
        public const double XSmall = -3;
        public const double XXSmall = -4;
        public const double Large = -5;
        public const double XLarge = -6;
        public const double XXLarge = -7;
        public const double Smaller = -8;
        public const double Larger = -9;
    }
}
