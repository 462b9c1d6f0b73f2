// Stand-in for Controls.UserDialogs.Maui's ToastConfig (package not served here): the toast defaults the app sets.
namespace Controls.UserDialogs.Maui;

public class ToastConfig
{
    public static double DefaultCornerRadius { get; set; }
}
