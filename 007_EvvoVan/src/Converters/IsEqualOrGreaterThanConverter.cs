using System.Globalization;

namespace EvvoVan.Converters
{
    /// <summary>
    /// True when the bound number is equal to or greater than the number given as
    /// ConverterParameter (written in XAML, so read with the invariant culture).
    /// </summary>
    public class IsEqualOrGreaterThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return false;

            decimal dValor = System.Convert.ToDecimal(value, culture);
            decimal dComparar = System.Convert.ToDecimal(parameter, CultureInfo.InvariantCulture);

            return dValor >= dComparar;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
