using System.Collections;
using System.Globalization;

namespace EvvoVan.Converters
{
    /// <summary>
    /// Shows the first message of a list of validation errors; an empty list, or no list, shows
    /// nothing.
    /// </summary>
    public class FirstValidationErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string sError)
                return sError;

            if (value is IEnumerable errores)
            {
                foreach (object error in errores)
                    return error?.ToString();
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
