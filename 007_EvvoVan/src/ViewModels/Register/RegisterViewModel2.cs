using System.Globalization;
using EvvoVan.Helpers;
using EvvoVan.Models.Register;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.ViewModels.Register
{
    /// <summary>
    /// Second step of the candidate sign-up: personal data, identification type and NIF, mobile
    /// phone and an optional CV in PDF. ¡Registrarme! creates the user with the e-mail and password
    /// of the first step (USUARIO, PASSWORD) and opens the result page (RegisterPage3) with the
    /// server's answer as RESULTADO.
    /// </summary>
    public partial class RegisterViewModel2 : ViewModelBase, IQueryAttributable
    {
        #region Variables

        [ObservableProperty]
        ValidatableObject<string> nombre = new ValidatableObject<string>();

        [ObservableProperty]
        ValidatableObject<string> apellido1 = new ValidatableObject<string>();

        [ObservableProperty]
        ValidatableObject<string> apellido2 = new ValidatableObject<string>();

        [ObservableProperty]
        ValidatableObject<string> nIF = new ValidatableObject<string>();

        [ObservableProperty]
        ValidatableObject<string> telefMovil = new ValidatableObject<string>();

        [ObservableProperty]
        ValidatableObject<string> nombreFichero = new ValidatableObject<string>();

        [ObservableProperty]
        string errorNombre;

        [ObservableProperty]
        string errorApellido1;

        [ObservableProperty]
        string errorApellido2;

        [ObservableProperty]
        string errorNIF;

        [ObservableProperty]
        string errorTelefMovil;

        [ObservableProperty]
        string errorCv;

        [ObservableProperty]
        List<TipoIdentificador> listTiposNIF;

        [ObservableProperty]
        TipoIdentificador tipoIdenSeleccionado;

        [ObservableProperty]
        bool solicitudEnviada;

        IDataRegister DataRegister;

        string usuario;

        string password;

        byte[] cv;

        // Before log-in the settings hold only their default limit; GetInfoCV gives the company's.
        long tamanyoMaximoCV = App.miMainPage.SettingsService.TamanyoMaximoSubida;

        #endregion

        #region Constructor
        public RegisterViewModel2()
        {
            DataRegister = DependencyService.Get<IDataRegister>() ?? new DataRegister();
        }
        #endregion

        public async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            try
            {
                usuario = (string)query.GetValueOrDefault("USUARIO");
                password = (string)query.GetValueOrDefault("PASSWORD");

                ListTiposNIF = await DataRegister.GetTiposNIF();

                // GetInfoCV answers the CV's size limit in MB, as the login does.
                if (long.TryParse(await DataRegister.GetInfoCV(), out long maximoMB))
                    tamanyoMaximoCV = maximoMB * 1024 * 1024;
                NombreFichero.HelpText = "Tamaño máximo: " + (tamanyoMaximoCV / Math.Pow(1024, 2)).ToString("F", CultureInfo.CreateSpecificCulture("es-ES")) + " MB";
            }
            catch (Exception ex)
            {

            }
        }

        #region Métodos RelayCommand
        /// <summary>
        /// A NIF already typed is checked again against the new identification type.
        /// </summary>
        [RelayCommand]
        private void SelectedTipoIdentificadorChanged()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(NIF.Value))
                    ValidarNIF();
            }
            catch (Exception ex)
            {

            }
        }

        [RelayCommand]
        private async Task Examinar()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                ErrorCv = "";
                NombreFichero.IsValid = true;

                PickOptions options = new PickOptions
                {
#if ANDROID
                    FileTypes = FilePickerFileType.Pdf
#else
                    FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>> { { DeviceInfo.Platform, new[] { ".pdf" } } })
#endif
                };

                var pdf = await FilePicker.Default.PickAsync(options);

                // Without a file (the picker was cancelled) the CV stays as it was.
                if (pdf == null)
                    return;

#if ANDROID
                byte[] bytes;
                using (var f = await pdf.OpenReadAsync())
                using (var memstream = new MemoryStream())
                {
                    f.CopyTo(memstream);
                    bytes = memstream.ToArray();
                }
#else
                byte[] bytes = File.ReadAllBytes(pdf.FullPath);
#endif

                if (bytes.Length > tamanyoMaximoCV)
                {
                    ErrorCv = "El archivo seleccionado tiene " + (bytes.Length / Math.Pow(1024, 2)).ToString("F", CultureInfo.CreateSpecificCulture("es-ES")) + "MB. (El máximo son " + (tamanyoMaximoCV / Math.Pow(1024, 2)).ToString("F", CultureInfo.CreateSpecificCulture("es-ES")) + " MB)";
                    NombreFichero.IsValid = false;
                    return;
                }

                cv = bytes;
                NombreFichero.Value = pdf.FileName;
            }
            catch (Exception ex)
            {
                ErrorCv = ex.Message;
                NombreFichero.IsValid = false;
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private void Borrar()
        {
            cv = null;
            NombreFichero.Value = "";
            NombreFichero.IsValid = true;
            ErrorCv = "";
        }

        [RelayCommand]
        private async Task Submit()
        {
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();

            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (!ValidarCampos())
                    return;

                Models.Register.Register register = new Models.Register.Register(usuario, password, Nombre.Value.Trim(), Apellido1.Value.Trim(), Apellido2.Value.Trim(),
                    TipoIdenSeleccionado.Codigo.ToString(), NIF.Value.Trim(), TelefMovil.Value.Trim());

                if (cv != null)
                {
                    register.NombreFicheroCV = NombreFichero.Value;
                    register.CV = cv;
                }

                // "OK;código", "OK;KO;código" (created without the CV) or "KO;message"; the result
                // page reads it.
                string resultado = await DataRegister.PostUsuarioAsync(register);

                SolicitudEnviada = !resultado.StartsWith("KO");

                routeParameters.Add("RESULTADO", resultado);
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageRegister3.PageRoute, routeParameters, true, false);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region Métodos privados
        /// <summary>
        /// Checks every required field and shows each one's message under it.
        /// </summary>
        private bool ValidarCampos()
        {
            ErrorNombre = string.IsNullOrWhiteSpace(Nombre.Value) ? "El nombre es obligatorio." : "";
            Nombre.IsValid = string.IsNullOrEmpty(ErrorNombre);

            ErrorApellido1 = string.IsNullOrWhiteSpace(Apellido1.Value) ? "El primer apellido es obligatorio." : "";
            Apellido1.IsValid = string.IsNullOrEmpty(ErrorApellido1);

            ErrorApellido2 = string.IsNullOrWhiteSpace(Apellido2.Value) ? "El segundo apellido es obligatorio." : "";
            Apellido2.IsValid = string.IsNullOrEmpty(ErrorApellido2);

            ValidarNIF();

            ErrorTelefMovil = string.IsNullOrWhiteSpace(TelefMovil.Value) ? "El teléfono móvil es obligatorio." : "";
            TelefMovil.IsValid = string.IsNullOrEmpty(ErrorTelefMovil);

            return Nombre.IsValid && Apellido1.IsValid && Apellido2.IsValid && NIF.IsValid && TelefMovil.IsValid;
        }

        /// <summary>
        /// The identification type must be chosen; the server checks the NIF against it.
        /// </summary>
        private void ValidarNIF()
        {
            if (TipoIdenSeleccionado == null)
                ErrorNIF = "El tipo de identificación es obligatorio.";
            else if (string.IsNullOrWhiteSpace(NIF.Value))
                ErrorNIF = "El NIF es obligatorio.";
            else if (!DataRegister.GetValidNIF(NIF.Value.Trim().ToUpper(), TipoIdenSeleccionado.Codigo.ToString()))
                ErrorNIF = "NIF incorrecto.";
            else
                ErrorNIF = "";
            NIF.IsValid = string.IsNullOrEmpty(ErrorNIF);
        }
        #endregion
    }
}
