// Stand-in for SkiaSharp.Views.Maui.Controls.Hosting's UseSkiaSharp (package not served here): no Skia views are drawn here, so nothing to register.
namespace SkiaSharp.Views.Maui.Controls.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
}
