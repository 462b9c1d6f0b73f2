// Stand-in for Controls.UserDialogs.Maui's AlertConfig (package not served here): the settings an alert is made with.
namespace Controls.UserDialogs.Maui;

public class AlertConfig
{
    public static Color DefaultBackgroundColor { get; set; }

    public static string DefaultMessageFontFamily { get; set; }

    public string Title { get; set; }
}
