using System;
using System.ComponentModel;
using System.Globalization;

namespace DevExpress.Maui.Core.Internal {
    public static class ConvertHelper {
        /// <summary>
        /// Converts a markup value (usually a string) to the property type the way XAML would:
        /// through the type's TypeConverter, enum names or IConvertible, with the invariant
        /// culture. A failure is returned in ex instead of thrown.
        /// </summary>
        public static object ConvertToXamlType(object value, Type targetType, out Exception ex) {
            ex = null;
            Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if(value == null || type.IsInstanceOfType(value)) return value;
            try {
                if(type.IsEnum && value is string name)
                    return Enum.Parse(type, name, true);
                TypeConverter converter = TypeDescriptor.GetConverter(type);
                if(converter.CanConvertFrom(value.GetType()))
                    return converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            } catch(Exception e) {
                ex = e;
                return null;
            }
        }
    }
}
