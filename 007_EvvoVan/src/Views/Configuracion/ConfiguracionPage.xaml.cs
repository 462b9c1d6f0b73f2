using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using EvvoVan.ViewModels.Notificaciones;

namespace EvvoVan.Views.Configuracion;

/// <summary>
/// Preferences: receiving notifications, dark mode and deleting the account (ConfiguracionViewModel).
/// </summary>
public partial class ConfiguracionPage : ContentPage
{
    ConfiguracionViewModel viewModel;

    public ConfiguracionPage()
    {
        try
        {
            InitializeComponent();
            BindingContext = viewModel = new ConfiguracionViewModel(this);

            // A change the server refuses has already been reverted by the view model.
            viewModel.DisplayEstadoPrompt = async () => await DisplayAlert("¡Atención!", viewModel.ErrorSMS, "Aceptar");
            viewModel.DisplayOKEstadoPrompt = async () => await Toast.Make("¡Preferencia guardada correctamente!", ToastDuration.Short, 14).Show();
        }
        catch (Exception)
        {
        }
    }
}
