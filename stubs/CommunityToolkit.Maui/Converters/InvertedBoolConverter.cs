// Stand-in for CommunityToolkit.Maui.Converters.InvertedBoolConverter (package not served here): true to false and back, both ways.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class InvertedBoolConverter : BaseConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => Invert(value);

    public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => Invert(value);

    static bool Invert(object? value) =>
        value is bool b ? !b : throw new ArgumentException("Value must be a Boolean.", nameof(value));
}
