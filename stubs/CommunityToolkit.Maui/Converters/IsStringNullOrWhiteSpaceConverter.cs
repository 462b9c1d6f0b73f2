// Stand-in for CommunityToolkit.Maui.Converters.IsStringNullOrWhiteSpaceConverter (package not served here).
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class IsStringNullOrWhiteSpaceConverter : BaseConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        string.IsNullOrWhiteSpace(AsString(value));
}
