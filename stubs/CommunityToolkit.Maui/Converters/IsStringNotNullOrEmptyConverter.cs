// Stand-in for CommunityToolkit.Maui.Converters.IsStringNotNullOrEmptyConverter (package not served here).
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class IsStringNotNullOrEmptyConverter : BaseConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        !string.IsNullOrEmpty(AsString(value));
}
