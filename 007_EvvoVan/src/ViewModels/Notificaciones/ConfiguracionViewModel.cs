using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Navigation;
using EvvoVan.Services.Settings;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using Controls.UserDialogs.Maui;

namespace EvvoVan.ViewModels.Notificaciones;
public partial class ConfiguracionViewModel : ViewModelBase
{
    private IDataNotificaciones DataNotificaciones;
    private IDataMisDatos DataMisDatos;
    private ISettingsService SettingsService;
    public INavigationService NavigationService;

    [ObservableProperty] public bool isNotificacionesChecked;
    [ObservableProperty] public bool isModoOscuroChecked;

    public string ErrorSMS { get; set; }

    public Command EliminarCuentaCommand { get; set; }

    public Command NotificacionesCheckedCommand { get; set; }
    public Command ModoOscuroCheckedCommand { get; set; }

    Page page;

    public Action DisplayEstadoPrompt;
    public Action DisplayOKEstadoPrompt;

    public ConfiguracionViewModel(Page page)
    {
        try
        {   
            DataNotificaciones = DependencyService.Get<IDataNotificaciones>() ?? new DataNotificaciones();
            DataMisDatos = DependencyService.Get<IDataMisDatos>() ?? new DataMisDatos();
            SettingsService = new SettingsService();
            this.page = page;

            IsNotificacionesChecked = SettingsService.RecibeNotificaciones;
            IsModoOscuroChecked = SettingsService.ModoOscuro;
            NavigationService = new MauiNavigationService(SettingsService);

            ModoOscuroCheckedCommand = new Command(() => { ExecuteModoOscuroCheckedCommand(); });
            NotificacionesCheckedCommand = new Command(() => { ExecuteNotificacionesCheckedCommand(); });
            EliminarCuentaCommand = new Command(() => { ExecuteEliminarCuentaCommand(); });

        }
        catch (Exception ex)
        {
#if DEBUG
            Console.WriteLine(ex.Message);
#endif
        }
    }

    public async Task ExecuteNotificacionesCheckedCommand()
    {
        if (IsBusy) return;

        IsBusy = true;
        OnPropertyChanged(nameof(IsBusy));
        try
        {
            using var loading = UserDialogs.Instance.Loading("Comunicando cambio de estado...", maskType: MaskType.Black);
            var sstaRecibirNotificaciones = "N";
            var blnEstadoAnt = !IsNotificacionesChecked;
            if (IsNotificacionesChecked)
            {
                sstaRecibirNotificaciones = "S";
            }
            string sError = await DataNotificaciones.PutRecibirNotificacionesAsync(SettingsService.Empresa, SettingsService.CodigoCandidato, sstaRecibirNotificaciones);
            if (sError == "KO")
            {
                ErrorSMS = "Lo sentimos, no se ha podido cambiar el estado en este momento, inténtalo de nuevo más tarde.";
                OnPropertyChanged(nameof(ErrorSMS));
                IsNotificacionesChecked = blnEstadoAnt;
                DisplayEstadoPrompt();
            }
            else
            {
                SettingsService.RecibeNotificaciones = IsNotificacionesChecked;
                DisplayOKEstadoPrompt();
            }
        }
        catch (Exception ex)
        {
#if DEBUG
            Console.WriteLine(ex.Message);
#endif
        }
        finally
        {
            IsBusy = false;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    public async Task ExecuteModoOscuroCheckedCommand()
    {
        try
        {
            if (IsBusy) return;

            IsBusy = true;
            OnPropertyChanged(nameof(IsBusy));
            try
            {
                using var loading = UserDialogs.Instance.Loading("Comunicando cambio de estado...", maskType: MaskType.Black);
                var sModo = "N";
                var bEstadoAnt = !IsModoOscuroChecked;
                if (IsModoOscuroChecked)
                {
                    sModo = "S";
                }
                var sError = await DataNotificaciones.PutModoOscuroAsync(SettingsService.Empresa, SettingsService.CodigoCandidato, sModo);
                if (sError == "KO")
                {
                    ErrorSMS = "Lo sentimos, no se ha podido cambiar el estado en este momento, inténtalo de nuevo más tarde.";
                    OnPropertyChanged(nameof(ErrorSMS));
                    IsModoOscuroChecked = bEstadoAnt;
                    DisplayEstadoPrompt();
                }
                else
                {
                    SettingsService.ModoOscuro = IsModoOscuroChecked;

                    if (SettingsService.ModoOscuro)
                        Application.Current.UserAppTheme = AppTheme.Dark;
                    else
                        Application.Current.UserAppTheme = AppTheme.Light;

                    DisplayOKEstadoPrompt();
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                Console.WriteLine(ex.Message);
#endif
            }
            finally
            {
                IsBusy = false;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
        catch (Exception ex)
        {
#if DEBUG
            Console.WriteLine(ex.Message);
#endif
        }
    }

    public async Task ExecuteEliminarCuentaCommand()
    {        
        try
        {
            var result = await page.DisplayAlert("Eliminar cuenta", "¿Estás seguro de que quieres eliminar tu cuenta?", "Sí, eliminar", "Cancelar");

            if (result)
            {
                var sError = await DataMisDatos.DeleteUsuario(SettingsService.Empresa, SettingsService.CodigoCandidato, "");

                if (sError != null && sError.Contains("KO"))
                {
                    // The reason follows "KO;" (the backend's answer) or "KO-" (a failed call).
                    await App.miMainPage.DisplayAlert("Información", "No se ha podido eliminar el usuario. " + sError.Substring(3), "Aceptar");
                }
                else
                {
                    await App.miMainPage.DisplayAlert("Información", "Usuario " + App.miMainPage.SettingsService.Usuario + " eliminado con éxito.", "Aceptar");

                    App.miMainPage.CerrarSesion(true);
                }
            }
        }
        catch (Exception ex)
        {
#if DEBUG
            Console.WriteLine(ex.Message);
#endif
        }        
    }
}
