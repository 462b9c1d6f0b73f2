// Stand-in for SkiaSharp.Extended.UI.Controls.Converters.SKLottieImageSourceConverter (package not served here): a file name to a file source.
using System.ComponentModel;
using System.Globalization;

namespace SkiaSharp.Extended.UI.Controls.Converters;

public class SKLottieImageSourceConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType) =>
        sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value) =>
        value is string file ? new SKFileLottieImageSource { File = file } : base.ConvertFrom(context, culture, value);
}
