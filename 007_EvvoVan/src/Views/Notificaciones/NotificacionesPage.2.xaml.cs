/*
 * Constructs this page, forcing the Shell navigation bar visible on WinUI only, then loads its
 * XAML layout.
 */
using EvvoVan.ViewModels;


namespace EvvoVan.Views.Notificaciones;

public partial class NotificacionesPage : ContentPage {
    public NotificacionesPage() {
        if (DeviceInfo.Platform == DevicePlatform.WinUI) {
            Shell.SetNavBarIsVisible(this, true);
        }

        InitializeComponent();
    }
}
