// Stand-in for CommunityToolkit.Maui.Animations.FadeAnimation (package not served here): fades a view to Opacity and back with MAUI's animations.
namespace CommunityToolkit.Maui.Animations;

public class FadeAnimation : BindableObject
{
    const uint length = 300;

    public static readonly BindableProperty OpacityProperty =
        BindableProperty.Create(nameof(Opacity), typeof(double), typeof(FadeAnimation), 0.3);

    public double Opacity
    {
        get => (double)GetValue(OpacityProperty);
        set => SetValue(OpacityProperty, value);
    }

    public async Task Animate(VisualElement view)
    {
        double originalOpacity = view.Opacity;
        await view.FadeToAsync(Opacity, length);
        await view.FadeToAsync(originalOpacity, length);
    }
}
