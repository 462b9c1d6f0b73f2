using System.Collections.ObjectModel;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Configuration;

namespace EvvoVan.ViewModels.Login
{
    /// <summary>
    /// Log-in: the one of the log-in page (user and password) and the one the main page and the
    /// connection page repeat with the stored session (its user and password). A successful log-in stores the session
    /// (DataLogin.GuardarDatosSesion, which also leaves the Login in App.miMainPage) and rebuilds the menu,
    /// which leads to the main page.
    /// </summary>
    public partial class LoginViewModel : ViewModelBase
    {
        #region Propiedades

        [ObservableProperty]
        public ValidatableObject<string> usuario = new ValidatableObject<string>();

        [ObservableProperty]
        public ValidatableObject<string> password = new ValidatableObject<string>();

        [ObservableProperty]
        public string errorUsuario;

        [ObservableProperty]
        public string errorPassword;

        /// <summary>
        /// "Mantener la sesión abierta" (keep the session open); starts as the last session left it.
        /// </summary>
        [ObservableProperty]
        public bool isSwitchOn;

        [ObservableProperty]
        public string mensaje = "Un segundo...";

        [ObservableProperty]
        public ImageSource imagen = "loading_secondary.png";

        [ObservableProperty]
        public bool mostrarPopUpEmpresasBD;

        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> empresaBDCollection = new ObservableCollection<ClaseGenerica>();

        [ObservableProperty]
        public ValidatableObject<ClaseGenerica> selectedEmpresaBD = new ValidatableObject<ClaseGenerica>();

        /// <summary>
        /// Cancels the log-in call under way (the page's Cancelar button).
        /// </summary>
        public CancellationTokenSource TokenSource { get; private set; } = new CancellationTokenSource();

        public string sParticularidades { get; private set; }

        #endregion

        #region Commands

        public Command SubmitCommand { get; set; }

        public Command RegisterCommand { get; set; }

        #endregion

        private DataLogin _dataLogin;

        public LoginViewModel(DataLogin dataLogin)
        {
            _dataLogin = dataLogin;

            SubmitCommand = new Command(async () => await Submit());
            RegisterCommand = new Command(async () => await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageRegister.PageRoute, null, false, true));

            try
            {
                IsSwitchOn = App.miMainPage.SettingsService.SessionActiva;
                sParticularidades = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>().Particularidades;
            }
            catch (Exception)
            {
            }
        }

        #region Métodos

        /// <summary>
        /// "Acceder": user and password are required; with both, it logs in.
        /// </summary>
        private async Task Submit()
        {
            Usuario.IsValid = true;
            ErrorUsuario = "";
            Password.IsValid = true;
            ErrorPassword = "";

            if (string.IsNullOrWhiteSpace(Usuario.Value))
            {
                Usuario.IsValid = false;
                ErrorUsuario = "El usuario es obligatorio.";
            }
            if (string.IsNullOrEmpty(Password.Value))
            {
                Password.IsValid = false;
                ErrorPassword = "La contraseña es obligatoria.";
            }

            if (Usuario.IsValid && Password.IsValid)
                await ExecuteSubmitCommand(Usuario.Value.Trim(), Password.Value);
        }

        /// <summary>
        /// Logs in with user and password; with no password, with the stored session's. Multi-company
        /// clients (TELSAZO, ESPECIALISTAS) get one login per company: with only one it enters it;
        /// with several the user picks one in the "Me voy a conectar a..." popup, which enters with
        /// the token of the one picked (LoginEstandar).
        /// </summary>
        public async Task ExecuteSubmitCommand(string usuario, string pass)
        {
            if (string.IsNullOrEmpty(pass))
                pass = App.miMainPage.SettingsService.Password;

            if (sParticularidades != "TELSAZO" && sParticularidades != "ESPECIALISTAS")
            {
                await LoginEstandar(usuario, pass, "");
                return;
            }

            if (IsBusy)
                return;

            IsBusy = true;
            Mensaje = "Iniciando sesión...";

            try
            {
                if (TokenSource.IsCancellationRequested)
                    TokenSource = new CancellationTokenSource();

                var respuesta = await _dataLogin.GetLoginAsync(usuario, pass, "", TokenSource);

                if (respuesta is List<Models.Login> lstLogin && lstLogin.Count > 0 && string.IsNullOrEmpty(lstLogin[0].Mensaje))
                {
                    if (lstLogin.Count == 1)
                    {
                        App.miMainPage.NombreEmpresaActualParaCambioConexion = lstLogin[0].NombreEmpresa;
                        IsBusy = false;
                        await LoginEstandar(usuario, "", lstLogin[0].TokenAcceso);
                        return;
                    }

                    EmpresaBDCollection.Clear();
                    foreach (Models.Login oLogin in lstLogin)
                    {
                        string sContenido = oLogin.Empresa.ToString("0000") + " - " + oLogin.NombreEmpresa + " (" + oLogin.BBDDLogin.PadLeft(3, '0') + ")";

                        EmpresaBDCollection.Add(new ClaseGenerica()
                        {
                            Valor = oLogin.TokenAcceso,
                            Descripcion = sContenido,
                            Mensaje = oLogin.NombreEmpresa
                        });
                    }

                    SelectedEmpresaBD.Value = EmpresaBDCollection[0];
                    MostrarPopUpEmpresasBD = true;
                }
                else
                {
                    MostrarError(respuesta is List<Models.Login> lstError && lstError.Count > 0 ? lstError[0].Mensaje : (respuesta as Models.Login)?.Mensaje);
                }
            }
            catch (Exception ex)
            {
                MostrarError(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Logs in with user and password, or with the given token. On a successful log-in it stores
        /// the session, marks the log-in as under way and rebuilds the menu (RefrescarMenuUsuario
        /// leads to the main page); otherwise it shows the server's message.
        /// </summary>
        public async Task LoginEstandar(string usuario, string pass, string token)
        {
            // No busy guard: the log-in page marks the view model busy before a change of
            // connection calls this.
            IsBusy = true;
            Mensaje = "Iniciando sesión...";

            try
            {
                if (TokenSource.IsCancellationRequested)
                    TokenSource = new CancellationTokenSource();

                Models.Login login = await _dataLogin.GetLoginAsync(usuario, pass, token, TokenSource) as Models.Login;

                if (login != null && string.IsNullOrEmpty(login.Mensaje) && !string.IsNullOrEmpty(login.TokenAcceso))
                {
                    _dataLogin.GuardarDatosSesion(login, IsSwitchOn);

                    App.miMainPage.LoginActivado = true;
                    App.miMainPage.EnProcesoLogin = true;
                    App.miMainPage.GenerarMenu();
                }
                else
                {
                    MostrarError(login?.Mensaje);
                }
            }
            catch (Exception ex)
            {
                MostrarError(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The server's errors come as "KO-text": the text is shown.
        /// </summary>
        private void MostrarError(string sMensaje)
        {
            if (TokenSource.IsCancellationRequested)
                return;

            if (string.IsNullOrEmpty(sMensaje))
                sMensaje = "Ha ocurrido un imprevisto, inténtalo de nuevo más tarde";
            else if (sMensaje.StartsWith("KO") && sMensaje.Contains('-'))
                sMensaje = sMensaje.Split('-')[1];

            ResourceDictionary resourceStrings = Application.Current.Resources.MergedDictionaries.ElementAt(2);
            App.miMainPage.DisplayAlert((string)resourceStrings["NombreAPP"], sMensaje, "OK");
        }

        #endregion
    }
}
