/*
 * Modal page whose content slides up from below while its background fades to 70% black. The
 * entrance runs once on Loaded, and Close plays the reverse, waiting on a TaskCompletionSource,
 * before popping the modal from App.miMainPage's navigation stack.
 */
using CommunityToolkit.Maui.Views;

namespace EvvoVan.Controls;

public partial class PopupPage : ContentPage
{
    public PopupPage(string mensaje = "")
	{
        try
        {
			InitializeComponent();

			// An empty message leaves the label text set in XAML.
			if(mensaje != "")
			{
                lblInfo.Text = mensaje;
            }

			Loaded += Page_Loaded;
        }
        catch (Exception ex)
        {
        }
    }

    private void Page_Loaded(object sender, EventArgs e)
    {
        try
        {
            // Unsubscribing first means the entrance animation runs only on the first load.
            Loaded -= Page_Loaded;
            PoppingIn();
        }
        catch (Exception ex)
        {
        }
    }

    public async Task Close()
    {
        try
        {
            await PoppingOut();
            // The pop waits for the exit animation's task, so the slide-out is seen before the
            // page goes.
            await App.miMainPage.Navigation.PopModalAsync();
        }
        catch (Exception ex)
        {
        }
    }

    private void PoppingIn()
    {
        try
        {
            // Content is measured against the window and moved down by its own height, so it
            // starts just out of its resting place.
            var contentHeight = Content.Measure(Window.Width, Window.Height, MeasureFlags.IncludeMargins).Request.Height;
            // The animation drives arg from 0 to contentHeight; with a height of 300, TranslationY
            // goes 300 to 0, truncated to int, and the finish callback sets exactly 0.
            Content.TranslationY = contentHeight;

            // Background
            this.Animate("Background", new Action<double>((arg) => this.Background = new SolidColorBrush(Colors.Black.WithAlpha((float)arg))), 0, 0.7, 32, 350, Easing.CubicOut,
                new Action<double, bool>((arg1, arg2) => this.Background = new SolidColorBrush(Colors.Black.WithAlpha(0.7f))));

            // Content
            this.Animate("Content", new Action<double>((arg) => Content.TranslationY = (int)(contentHeight - arg)), 0, contentHeight, 16, 500, Easing.CubicInOut,
                new Action<double, bool>((arg1, arg2) => Content.TranslationY = 0));
        }
        catch (Exception ex)
        {
        }
    }

    private Task PoppingOut()
    {
        var done = new TaskCompletionSource();

        try
        {
            // This is the content's measured height, so the slide-out moves it down by its own
            // height.
            var windowHeight = Content.Measure(Window.Width, Window.Height, MeasureFlags.IncludeMargins).Request.Height;

            // Background
            this.Animate("Background", new Action<double>((arg) => this.Background = new SolidColorBrush(Colors.Black.WithAlpha((float)arg))), 0.7, 0, 32, 350, Easing.CubicIn,
                new Action<double, bool>((arg1, arg2) => this.Background = new SolidColorBrush(Colors.Black.WithAlpha(0f))));

            // Content
            this.Animate("Content", new Action<double>((arg) => Content.TranslationY = (int)(windowHeight - arg)), windowHeight, 0, 16, 500, Easing.CubicInOut,
                new Action<double, bool>((arg1, arg2) =>
                {
                    // The finish callback pins the final offset and completes the task that Close
                    // awaits; TrySetResult ignores a second completion.
                    Content.TranslationY = windowHeight;
                    done.TrySetResult();
                }));
        }
        catch (Exception ex)
        {
        }

        return done.Task;
    }
}
