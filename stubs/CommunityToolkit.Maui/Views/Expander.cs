// Stand-in for CommunityToolkit.Maui.Views.Expander (package not served here): shows its Header, and its Content only while expanded.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Views;

[ContentProperty(nameof(Content))]
public class Expander : ContentView
{
    public static readonly BindableProperty HeaderProperty =
        BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: OnHeaderChanged);

    public static new readonly BindableProperty ContentProperty =
        BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), propertyChanged: (b, o, n) => ((Expander)b).Arrange());

    public static readonly BindableProperty IsExpandedProperty =
        BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: OnIsExpandedChanged);

    readonly VerticalStackLayout layout = new();
    readonly TapGestureRecognizer headerTap = new();

    /// <summary>
    /// A header tap here only toggles IsExpanded; the toolkit's Expander also runs its Command.
    /// </summary>
    public Expander()
    {
        // As on the phone, a tap on the header expands or collapses the content.
        headerTap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        base.Content = layout;
    }

    public event EventHandler<ExpandedChangedEventArgs>? ExpandedChanged;

    public View? Header
    {
        get => (View?)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public new View? Content
    {
        get => (View?)GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var expander = (Expander)bindable;
        (oldValue as View)?.GestureRecognizers.Remove(expander.headerTap);
        (newValue as View)?.GestureRecognizers.Add(expander.headerTap);
        expander.Arrange();
    }

    static void OnIsExpandedChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var expander = (Expander)bindable;
        expander.Arrange();
        expander.ExpandedChanged?.Invoke(expander, new ExpandedChangedEventArgs((bool)newValue));
    }

    /// <summary>
    /// In this stub the content always sits below the header; the toolkit's Expander has a
    /// Direction that can put it above.
    /// </summary>
    void Arrange()
    {
        layout.Clear();
        if (Header != null)
            layout.Add(Header);
        if (IsExpanded && Content != null)
            layout.Add(Content);
    }
}
