// Stand-in for CommunityToolkit.Maui.Behaviors.AnimationBehavior (package not served here): runs its animation on the view when the view is tapped.
using CommunityToolkit.Maui.Animations;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>
/// Only a tap runs the animation in this stub; the toolkit's behavior can also run it on a named
/// event.
/// </summary>
public class AnimationBehavior : Behavior<View>
{
    public static readonly BindableProperty AnimationTypeProperty =
        BindableProperty.Create(nameof(AnimationType), typeof(FadeAnimation), typeof(AnimationBehavior));

    readonly TapGestureRecognizer tap = new();
    View? view;

    public AnimationBehavior() => tap.Tapped += OnTapped;

    public FadeAnimation? AnimationType
    {
        get => (FadeAnimation?)GetValue(AnimationTypeProperty);
        set => SetValue(AnimationTypeProperty, value);
    }

    protected override void OnAttachedTo(View bindable)
    {
        base.OnAttachedTo(bindable);
        view = bindable;
        bindable.GestureRecognizers.Add(tap);
    }

    protected override void OnDetachingFrom(View bindable)
    {
        bindable.GestureRecognizers.Remove(tap);
        view = null;
        base.OnDetachingFrom(bindable);
    }

    async void OnTapped(object? sender, TappedEventArgs e)
    {
        if (AnimationType != null && view != null)
            await AnimationType.Animate(view);
    }
}
