// Stand-in for CommunityToolkit.Maui's converter base (package not served here): a value converter XAML can also use as a markup extension.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public abstract class BaseConverter : IValueConverter, IMarkupExtension<IValueConverter>
{
    public abstract object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture);

    public virtual object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException($"{GetType().Name} converts one way only.");

    IValueConverter IMarkupExtension<IValueConverter>.ProvideValue(IServiceProvider serviceProvider) => this;

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;

    /// <summary>
    /// The string converters take a string or null, as the toolkit's do.
    /// </summary>
    protected static string? AsString(object? value) =>
        value is null or string ? (string?)value : throw new ArgumentException("Value must be a string.", nameof(value));
}
