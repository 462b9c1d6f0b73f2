// Stand-in for SkiaSharp.Extended.UI.Controls.SKAnimatedSurfaceView (package not served here): a view whose animation can be switched on and off.
namespace SkiaSharp.Extended.UI.Controls;

public class SKAnimatedSurfaceView : View
{
    public static readonly BindableProperty IsAnimationEnabledProperty =
        BindableProperty.Create(nameof(IsAnimationEnabled), typeof(bool), typeof(SKAnimatedSurfaceView), true);

    public bool IsAnimationEnabled
    {
        get => (bool)GetValue(IsAnimationEnabledProperty);
        set => SetValue(IsAnimationEnabledProperty, value);
    }
}
