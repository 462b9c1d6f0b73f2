/*
 * Type converters that turn XAML strings into tab item and tab header lengths. Text is trimmed and
 * checked for a case-insensitive Auto first, then parsed as a number with the invariant culture.
 * Only the item converter also accepts a trailing star.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace DevExpress.Maui.Controls.Internal {
    /// <summary>
    /// Reads "Auto", "*", "2*" (star units) or a plain number (absolute units).
    /// </summary>
    public class TabItemLengthConverter : TypeConverter {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            // Any value that is not a string is passed to the base TypeConverter.
            if(value is not string text)
                return base.ConvertFrom(context, culture, value);
            text = text.Trim();
            if(string.Equals(text, "Auto", StringComparison.OrdinalIgnoreCase))
                return TabItemLength.Auto;
            if(text.EndsWith("*")) {
                // Example: "2*" leaves "2", giving 2 star units, and "*" leaves an empty factor,
                // giving 1.
                string factor = text.Substring(0, text.Length - 1);
                return new TabItemLength(factor.Length == 0 ? 1 : double.Parse(factor, CultureInfo.InvariantCulture), TabItemLengthUnitType.Star);
            }
            // Parsing uses the invariant culture, so "1.5" means one and a half in any locale;
            // text that is not a number makes double.Parse throw FormatException.
            return new TabItemLength(double.Parse(text, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Reads "Auto" or a plain number (absolute units).
    /// </summary>
    public class TabHeaderLengthConverter : TypeConverter {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            if(value is not string text)
                return base.ConvertFrom(context, culture, value);
            text = text.Trim();
            if(string.Equals(text, "Auto", StringComparison.OrdinalIgnoreCase))
                return TabHeaderLength.Auto;
            // Unlike the item converter, a star is not accepted here, so "*" reaches double.Parse
            // and throws.
            return new TabHeaderLength(double.Parse(text, CultureInfo.InvariantCulture));
        }
    }
}
