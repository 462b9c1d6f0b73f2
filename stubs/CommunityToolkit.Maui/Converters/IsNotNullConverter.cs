// Stand-in for CommunityToolkit.Maui.Converters.IsNotNullConverter (package not served here): true when the value is not null.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class IsNotNullConverter : BaseConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not null;
}
