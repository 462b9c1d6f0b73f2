/*
 * Defines a ContentView-based button that works through the MAUI IButton handler interface. Its
 * bindable properties hold text, colour, border, font and command settings. The IButtonStroke
 * members pass the border settings to the handler under the interface's names. IButton.Clicked is
 * the only route that runs the command and raises the public Clicked event. Press and release
 * notifications are accepted and ignored.
 */
using System;
using System.Windows.Input;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Controls {
    /// <summary>
    /// Button that shows Text, or its Content view in place of the text. A click runs Command with
    /// CommandParameter and then raises Clicked; a disabled button ignores clicks.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class SimpleButton : ContentView, IButton {
        /// <summary>
        /// The registrar is typed to this class, so each property it creates belongs to
        /// SimpleButton.
        /// </summary>
        static readonly BPRegistrar<SimpleButton> BP = new BPRegistrar<SimpleButton>();

        public static readonly BindableProperty TextProperty = BP.Create<string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = BP.Create<Color>(nameof(TextColor));
        public static readonly BindableProperty PressedTextColorProperty = BP.Create<Color>(nameof(PressedTextColor));
        public static readonly BindableProperty DisabledTextColorProperty = BP.Create<Color>(nameof(DisabledTextColor));
        public static readonly BindableProperty PressedBackgroundColorProperty = BP.Create<Color>(nameof(PressedBackgroundColor));
        public static readonly BindableProperty DisabledBackgroundColorProperty = BP.Create<Color>(nameof(DisabledBackgroundColor));
        public static readonly BindableProperty BorderColorProperty = BP.Create<Color>(nameof(BorderColor));
        public static readonly BindableProperty BorderThicknessProperty = BP.Create<double>(nameof(BorderThickness));
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<CornerRadius>(nameof(CornerRadius));
        /// <summary>
        /// Unlike the other numeric properties, which start at zero, FontSize starts at 14.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BP.Create<double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<FontAttributes>(nameof(FontAttributes));
        /// <summary>
        /// Content starts centred horizontally; TextAlignment.Start or End moves it to one side.
        /// </summary>
        public static readonly BindableProperty HorizontalContentAlignmentProperty = BP.Create(nameof(HorizontalContentAlignment), TextAlignment.Center);
        public static readonly BindableProperty ShowShadowProperty = BP.Create<bool>(nameof(ShowShadow));
        /// <summary>
        /// Command and CommandParameter are read only when a click arrives, so they can be rebound
        /// at any time before then.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BP.Create<ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<object>(nameof(CommandParameter));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color PressedTextColor { get => (Color)GetValue(PressedTextColorProperty); set => SetValue(PressedTextColorProperty, value); }
        public Color DisabledTextColor { get => (Color)GetValue(DisabledTextColorProperty); set => SetValue(DisabledTextColorProperty, value); }
        public Color PressedBackgroundColor { get => (Color)GetValue(PressedBackgroundColorProperty); set => SetValue(PressedBackgroundColorProperty, value); }
        public Color DisabledBackgroundColor { get => (Color)GetValue(DisabledBackgroundColorProperty); set => SetValue(DisabledBackgroundColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderThickness { get => (double)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalContentAlignment { get => (TextAlignment)GetValue(HorizontalContentAlignmentProperty); set => SetValue(HorizontalContentAlignmentProperty, value); }
        public bool ShowShadow { get => (bool)GetValue(ShowShadowProperty); set => SetValue(ShowShadowProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        /// <summary>
        /// Clicked is raised after the command has run, or after it was skipped.
        /// </summary>
        public event EventHandler Clicked;

        /// <summary>
        /// A command that cannot execute is skipped, but Clicked is still raised.
        /// </summary>
        void IButton.Clicked() {
            // A disabled button returns before the command check, so neither the command nor
            // Clicked sees the click.
            if(!IsEnabled) return;
            // Command and parameter are copied once, so CanExecute and Execute receive the same
            // parameter even if a binding changes it between the two calls.
            ICommand command = Command;
            object parameter = CommandParameter;
            if(command != null && command.CanExecute(parameter))
                command.Execute(parameter);
            // Clicked still fires when Command is null, so event handlers work without any
            // command.
            Clicked?.Invoke(this, EventArgs.Empty);
        }
        // The pressed colours are drawn by a platform renderer; there is none on net10.0.
        void IButton.Pressed() { }
        /// <summary>
        /// Release, like press, changes no state, so these colours have no effect in this class.
        /// </summary>
        void IButton.Released() { }

        /// <summary>
        /// The stroke members only map the border properties onto the names the handler asks for.
        /// </summary>
        Color IButtonStroke.StrokeColor => BorderColor;
        double IButtonStroke.StrokeThickness => BorderThickness;
        /// <summary>
        /// Only the top-left radius is passed, and the cast truncates it: a CornerRadius of 8.7
        /// becomes 8, and the other three corners are ignored.
        /// </summary>
        int IButtonStroke.CornerRadius => (int)CornerRadius.TopLeft;
    }
}
