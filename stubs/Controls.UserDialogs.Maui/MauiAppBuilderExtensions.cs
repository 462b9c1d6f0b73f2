// Stand-in for Controls.UserDialogs.Maui's builder hook (package not served here): runs the app's configuration of the dialog defaults.
namespace Controls.UserDialogs.Maui;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseUserDialogs(this MauiAppBuilder builder, Action configure)
    {
        configure();
        return builder;
    }
}
