/*
 * Drives the connection screen: it checks that the device has internet access and that the API
 * answers, then, if a saved session exists, logs in again with the stored user and password
 * through a LoginViewModel. After that it refreshes the main page's user menu. The Reconectar
 * command reruns this same sequence.
 */
using EvvoVan.Helpers;
using EvvoVan.Services.Data;
using EvvoVan.ViewModels.Base;
using EvvoVan.ViewModels.Login;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace EvvoVan.ViewModels.Otros
{
    public partial class ConexionPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Built in the constructor with a DataLogin; CargaDatos calls its ExecuteSubmitCommand
        /// with the stored credentials.
        /// </summary>
        LoginViewModel LoginViewModel;

        /// <summary>
        /// Set only when the internet or API check fails, and cleared at the start of every
        /// CargaDatos call.
        /// </summary>
        [ObservableProperty]
        public bool mostrarTextoNoHayInternet;

        [ObservableProperty]
        public bool isOcupado;
        #region Construcor
        public ConexionPageViewModel()
        {
            try
            {
                LoginViewModel = new LoginViewModel(new DataLogin());
            }
            catch (Exception  ex)
            {
                
            }
        }

        #endregion

        public async Task CargaDatos()
        {
            var helper = new FuncionesGlobales();
            MostrarTextoNoHayInternet = false;
            IsOcupado = true;
            // On a change of connection the log-in page opened over this one logs in: this page
            // only shows that it is connecting.
            if (App.miMainPage.HuboCambioConexion)
                return;
            try
            {
                // The connectivity check runs only while LoginActivado is false; once a load has
                // set it, later calls go straight to the log-in step.
                if (!App.miMainPage.LoginActivado)
                {
                    // Because || short-circuits, APIAccesible is awaited only when AccesoAInternet
                    // has returned true.
                    if (!helper.AccesoAInternet() || !await helper.APIAccesible())
                    {
                        MostrarTextoNoHayInternet = true;                        
                        return;
                    }
                }
     
     
                // Both flags are set whether or not a saved session exists.
                App.miMainPage.EnProcesoLogin = true;
                App.miMainPage.LoginActivado = true;
                if (App.miMainPage.SettingsService.SessionActiva)
                {
                    App.miMainPage.LoginActivado = true;
                    await LoginViewModel.ExecuteSubmitCommand(App.miMainPage.SettingsService.Usuario, App.miMainPage.SettingsService.Password);
                }

                App.miMainPage.ViewModel.RefrescarMenuUsuario();
            }
            catch(Exception ex)
            {
                
            }
            finally
            {
                // Also runs after the no-internet return inside the try, so the busy flag is
                // cleared on that path too.
                IsOcupado = false;
            }
        }
        #region Comandos     
        [RelayCommand]
        public async void Reconectar()
        {
            try
            {
                await CargaDatos();
            }
            catch (Exception ex)
            {
                
            }
        }

        #endregion

    }
}
