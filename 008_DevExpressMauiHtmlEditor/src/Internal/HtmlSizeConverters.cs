using System;
using System.ComponentModel;
using System.Globalization;

namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// Font sizes travel as CSS values: a number with its unit ("13px"), or a keyword for the
    /// presets ("x-small"). Empty has no CSS value (null) and reads back from null, an empty or an
    /// unknown string.
    /// </summary>
    public class HtmlFontSizeConverter : TypeConverter {
        static readonly (HtmlFontSize size, string css)[] Keywords = {
            (HtmlFontSize.XXSmall, "xx-small"),
            (HtmlFontSize.XSmall, "x-small"),
            (HtmlFontSize.Small, "small"),
            (HtmlFontSize.Medium, "medium"),
            (HtmlFontSize.Large, "large"),
            (HtmlFontSize.XLarge, "x-large"),
            (HtmlFontSize.XXLarge, "xx-large"),
            (HtmlFontSize.Smaller, "smaller"),
            (HtmlFontSize.Larger, "larger")
        };

        public static string ToString(HtmlFontSize fontSize) {
            if(fontSize.IsEmpty)
                return null;
            foreach(var keyword in Keywords) {
                if(keyword.size == fontSize)
                    return keyword.css;
            }
            return UnitConvert.ToString(fontSize.Value, fontSize.Unit);
        }

        public static HtmlFontSize FromString(string value) {
            foreach(var keyword in Keywords) {
                if(string.Equals(keyword.css, value, StringComparison.OrdinalIgnoreCase))
                    return keyword.size;
            }
            var size = UnitConvert.FromString(value);
            return size == null ? HtmlFontSize.Empty : new HtmlFontSize(size.Value.value, size.Value.unit);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            return FromString(value as string);
        }
    }

    /// <summary>
    /// Image sizes travel as CSS lengths ("100%", "120px"). Empty has no CSS value (null) and reads
    /// back from anything that is not a length.
    /// </summary>
    public class HtmlSizeConverter : TypeConverter {
        public static string ToString(HtmlSize size) {
            return size.IsEmpty ? null : UnitConvert.ToString(size.Value, size.Unit);
        }

        public static HtmlSize FromString(string value) {
            var size = UnitConvert.FromString(value);
            return size == null ? HtmlSize.Empty : new HtmlSize(size.Value.value, size.Value.unit);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            return FromString(value as string);
        }
    }

    /// <summary>
    /// Line heights travel as CSS line-height values: a length with its unit ("18px"), a plain
    /// multiplier when there is no unit ("1.15", always with a dot, as CSS reads it), or "normal".
    /// Empty has no CSS value (null).
    /// </summary>
    public class LineHeightConverter : TypeConverter {
        const string NormalValue = "normal";

        public static string ToString(HtmlLineHeight lineHeight) {
            if(lineHeight.IsEmpty)
                return null;
            if(lineHeight == HtmlLineHeight.Normal)
                return NormalValue;
            if(lineHeight.Unit == null)
                return lineHeight.Value.ToString(CultureInfo.InvariantCulture);
            return UnitConvert.ToString(lineHeight.Value, lineHeight.Unit.Value);
        }

        public static HtmlLineHeight FromString(string value) {
            if(string.Equals(value, NormalValue, StringComparison.OrdinalIgnoreCase))
                return HtmlLineHeight.Normal;
            var size = UnitConvert.FromString(value);
            if(size != null)
                return new HtmlLineHeight(size.Value.value, size.Value.unit);
            if(double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double multiplier))
                return new HtmlLineHeight(multiplier, null);
            return HtmlLineHeight.Empty;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            return FromString(value as string);
        }
    }
}
