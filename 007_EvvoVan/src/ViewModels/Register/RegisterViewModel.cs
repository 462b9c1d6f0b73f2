using EvvoVan.Helpers;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace EvvoVan.ViewModels.Register
{
    /// <summary>
    /// First step of the candidate sign-up: e-mail (the user name), password and its confirmation.
    /// Continuar checks them and passes them on to the second step (RegisterPage2) as USUARIO and
    /// PASSWORD; nothing is sent to the server until the last step.
    /// </summary>
    public partial class RegisterViewModel : ViewModelBase
    {
        #region Variables

        [ObservableProperty]
        ValidatableObject<string> userName = new ValidatableObject<string>();

        [ObservableProperty]
        ValidatableObject<string> password = new ValidatableObject<string>();

        [ObservableProperty]
        ValidatableObject<string> repeatPassword = new ValidatableObject<string>();

        [ObservableProperty]
        string errorUsuario;

        [ObservableProperty]
        string errorPassword;

        [ObservableProperty]
        string errorRepeatPassword;

        IDataRegister DataRegister;

        Page page;

        /// <summary>
        /// Characters the password may not contain, as the page lists them.
        /// </summary>
        const string caracteresNoPermitidos = "ÇÑªº%=|@&'¨^`<>¬";

        #endregion

        #region Constructor
        public RegisterViewModel(Page page, IDataRegister dataRegister)
        {
            this.page = page;
            DataRegister = dataRegister;
        }
        #endregion

        #region Métodos RelayCommand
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

                routeParameters.Add("USUARIO", UserName.Value.Trim());
                routeParameters.Add("PASSWORD", Password.Value);
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageRegister2.PageRoute, routeParameters, true, false);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Shows the privacy policy and legal notice the user accepts with the checkbox.
        /// </summary>
        [RelayCommand]
        private async Task RGPD()
        {
            try
            {
                string texto = await DataRegister.GetRGPD();
                await page.DisplayAlert("Política de Privacidad y Aviso Legal", texto, "Aceptar");
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region Métodos privados
        /// <summary>
        /// Checks the three fields and shows each one's message under it; the e-mail is asked to
        /// the server (valid address and not registered yet).
        /// </summary>
        private bool ValidarCampos()
        {
            ErrorUsuario = "";
            if (string.IsNullOrWhiteSpace(UserName.Value))
                ErrorUsuario = "El email es obligatorio.";
            else if (!DataRegister.GetValidUser(UserName.Value.Trim()))
                ErrorUsuario = "El email no es válido o ya está registrado.";
            UserName.IsValid = string.IsNullOrEmpty(ErrorUsuario);

            ErrorPassword = ReglasContraseña(Password.Value);
            Password.IsValid = string.IsNullOrEmpty(ErrorPassword);

            ErrorRepeatPassword = "";
            if (string.IsNullOrWhiteSpace(RepeatPassword.Value))
                ErrorRepeatPassword = "Repite la contraseña";
            else if (Password.Value != RepeatPassword.Value)
                ErrorRepeatPassword = "La contraseña y su confirmación no coinciden";
            RepeatPassword.IsValid = string.IsNullOrEmpty(ErrorRepeatPassword);

            return UserName.IsValid && Password.IsValid && RepeatPassword.IsValid;
        }

        /// <summary>
        /// The password rules the page shows: 6 to 12 characters, upper and lower case letters and
        /// digits, and none of the characters not allowed. Returns "" when the password keeps them,
        /// else the message for the first rule it breaks.
        /// </summary>
        public static string ReglasContraseña(string sPassword)
        {
            if (string.IsNullOrEmpty(sPassword) || sPassword.Length < 6 || sPassword.Length > 12)
                return "La contraseña debe tener entre 6 y 12 caracteres.";

            if (!sPassword.Any(char.IsUpper) || !sPassword.Any(char.IsLower) || !sPassword.Any(char.IsDigit))
                return "La contraseña debe incluir mayúsculas, minúsculas y números.";

            char caracter = sPassword.ToUpper().FirstOrDefault(c => caracteresNoPermitidos.Contains(c));
            if (caracter != default(char))
                return "La contraseña no puede contener el carácter " + caracter + ".";

            return "";
        }
        #endregion
    }
}
