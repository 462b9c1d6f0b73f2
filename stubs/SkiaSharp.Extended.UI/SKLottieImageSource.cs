// Stand-in for SkiaSharp.Extended.UI.Controls.SKLottieImageSource and SKFileLottieImageSource (package not served here): where a Lottie animation comes from.
using System.ComponentModel;
using SkiaSharp.Extended.UI.Controls.Converters;

namespace SkiaSharp.Extended.UI.Controls;

[TypeConverter(typeof(SKLottieImageSourceConverter))]
public abstract class SKLottieImageSource : Element
{
}

public class SKFileLottieImageSource : SKLottieImageSource
{
    public static readonly BindableProperty FileProperty =
        BindableProperty.Create(nameof(File), typeof(string), typeof(SKFileLottieImageSource));

    public string? File
    {
        get => (string?)GetValue(FileProperty);
        set => SetValue(FileProperty, value);
    }
}
