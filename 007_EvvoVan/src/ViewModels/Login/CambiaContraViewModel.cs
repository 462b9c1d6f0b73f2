/*
 * Backs the change-password screen: the constructor reads the stored settings to pick the length
 * limits and build the two requirement texts, and the commands validate and save the new password.
 * ValidatePassword asks the login service whether the password is acceptable and, only when it is,
 * runs ValidateRepeatPassword to compare the confirmation. Guardar runs that validation again and
 * sends the encrypted password through UpdatePWD. On an "OK|" answer it stores the password, the
 * returned token and cleared change flags in the settings, then closes the page and rebuilds the
 * menu. IsBusy keeps a second Guardar from starting while one is running.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.ViewModels.Login
{
    public partial class CambiaContraViewModel : ViewModels.Base.ViewModelBase
    {
        #region Variables

        [ObservableProperty]
        ValidatableObject<string> password = new ValidatableObject<string>();

        [ObservableProperty]
        ValidatableObject<string> repeatPassword = new ValidatableObject<string>();

        [ObservableProperty]
        string usuario;

        [ObservableProperty]
        string texto1;

        [ObservableProperty]
        string texto2;

        [ObservableProperty]
        bool usaSeguridadWebEncriptadaPersonalizada;

        /// <summary>
        /// These limits only feed the requirement texts; the password itself is judged by the
        /// ComprobarContraseña answer in ValidatePassword.
        /// </summary>
        int minCaracteres;

        int maxCaracteres;

        IDataLogin DataLogin;

        string tabla = "abcdef0ghi1jklmn2opqr3stuv4wxyz9AB5CDEFG6HIJKLMNO7PQR8STUVWXYZ,.-;:_{}[]+*\\¿?!¡#$/() ";

        #endregion

        #region Constructor
        public CambiaContraViewModel()
        {
            // Uses the registered IDataLogin implementation when there is one, otherwise a local
            // DataLogin.
            DataLogin = DependencyService.Get<IDataLogin>() ?? new DataLogin();

            Usuario = App.miMainPage.SettingsService.Usuario;

            // Limits are 6–12 by default and 10–12 in safe mode; custom encrypted web security
            // replaces both with the stored values even when safe mode is on. For example, safe
            // mode on and custom security off gives 10 and 12.
            minCaracteres = 6;
            maxCaracteres = 12;
            if (App.miMainPage.SettingsService.UsaModoSeguro)
            {
                minCaracteres = 10;
            }
            if (App.miMainPage.SettingsService.UsaSeguridadWebEncriptadaPersonalizada)
            {
                minCaracteres = App.miMainPage.SettingsService.MinCaracteresContraseña;
                maxCaracteres = App.miMainPage.SettingsService.MaxCaracteresContraseña;
            }

            UsaSeguridadWebEncriptadaPersonalizada = App.miMainPage.SettingsService.UsaSeguridadWebEncriptadaPersonalizada;

            // Custom security shows a range plus a "three of four" rule; otherwise Texto2 asks for
            // mixed case and numbers, adding special characters only in safe mode.
            if (App.miMainPage.SettingsService.UsaSeguridadWebEncriptadaPersonalizada)
            {
                Texto1 = "La contraseña debe tener entre " + minCaracteres.ToString() + " y " + maxCaracteres.ToString() + " caracteres.";
                Texto2 = "Y debe contener al menos tres de los siguientes requisitos: \n\n";
                Texto2 += " - Un número\n";
                Texto2 += " - Una minúscula\n";
                Texto2 += " - Una mayúscula\n";
                Texto2 += " - Un caracter especial";
            }
            else
            {
                Texto1 = "+ Longitud mín. " + minCaracteres.ToString() + " - máx. " + maxCaracteres.ToString() + " caracteres.";
                Texto2 = "+ Debe incluir mayúsculas, minúsculas";
                if (App.miMainPage.SettingsService.UsaModoSeguro)
                {
                    Texto2 += ", números y algún caracter especial (',', '.'...)";
                }
                else
                {
                    Texto2 += " y números.";
                }
            }
        }
        #endregion

        #region Métodos RelayCommand
        [RelayCommand]
        private async Task ValidatePassword()
        {
            try
            {
                Password.Error = "";
                Password.HelpText = "";

                // A failure reply starts with "KO"; any other non-blank reply is also taken as
                // error text, so only a blank reply means valid. Split('-')[1] keeps the text
                // between the first and second dash, e.g. "KO-abc" gives "abc" and "KO-a-b" gives
                // "a".
                String respuesta = await DataLogin.ComprobarContraseña(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa,
                App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Usuario, Password.Value);

                if (respuesta.StartsWith("KO"))
                {
                    Password.Error = respuesta.Split('-')[1];
                }
                else
                {
                    Password.Error = respuesta;
                }

                if(!string.IsNullOrWhiteSpace(Password.Error))
                {
                    Password.IsValid = false;
                }

                // The confirmation is rechecked only once the password passes; otherwise
                // RepeatPassword keeps its previous Error and IsValid.
                if (string.IsNullOrWhiteSpace(Password.Error))
                {
                    ValidateRepeatPassword();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service call or from parsing the reply lands here, and
                // the finally block then marks the field invalid because Error is no longer blank.
                Password.Error = "Ha ocurrido un problema inesperado intentando comprobar tu contraseña.";
            }
            finally
            {
                // IsValid is derived from Error on every path, including the exception path, so
                // Error alone decides the field's state.
                Password.IsValid = string.IsNullOrWhiteSpace(Password.Error);

                if (!string.IsNullOrWhiteSpace(Password.Error))
                {
                    Password.HelpText = "Pulse el icono para ver más detalles.";
                }
            }
        }

        [RelayCommand]
        private void ValidateRepeatPassword()
        {
            try
            {
                RepeatPassword.Error = "";
                RepeatPassword.HelpText = "";

                // A whitespace-only confirmation counts as missing; otherwise the comparison is
                // exact and case-sensitive.
                if (string.IsNullOrWhiteSpace(RepeatPassword.Value))
                {
                    RepeatPassword.Error = "Repite la contraseña";
                }
                else
                if (Password.Value != RepeatPassword.Value)
                {
                    RepeatPassword.Error = "La contraseña y su confirmación no coinciden";
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                RepeatPassword.IsValid = string.IsNullOrWhiteSpace(RepeatPassword.Error);

                if (!string.IsNullOrWhiteSpace(RepeatPassword.Error))
                {
                    RepeatPassword.HelpText = "Pulse el icono para ver más detalles.";
                }
            }
        }

        [RelayCommand]
        public void ClearPassword()
        {
            try
            {
                // Puts the field back to an empty, valid state so no error shows until the next
                // validation; HelpText is not touched.
                Password.Value = "";
                Password.Error = "";
                Password.IsValid = true;
            }
            catch (Exception ex)
            {

            }
        }

        [RelayCommand]
        public void ClearRepeatPassword()
        {
            try
            {
                RepeatPassword.Value = "";
                RepeatPassword.Error = "";
                RepeatPassword.IsValid = true;
            }
            catch (Exception ex)
            {

            }
        }

        [RelayCommand]
        public async void Guardar()
        {
            FuncionesGlobales fg = new FuncionesGlobales();

            // Ignores taps while a save is already running; IsBusy is reset in the finally block
            // whatever happens.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Both fields are revalidated here rather than relying on earlier results; a
                // failing password leaves RepeatPassword unchecked, but the save is blocked by
                // Password.IsValid anyway.
                await ValidatePassword();

                if (Password.IsValid && RepeatPassword.IsValid)
                {
                    // A success reply has the form "OK|token", e.g. "OK|abc" yields the token
                    // "abc" used below.
                    var respuesta = await DataLogin.UpdatePWD(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa,
                    App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Usuario, fg.Encrypt(Password.Value));

                    if (respuesta.StartsWith("OK|"))
                    {
                        // With this setting, the saved entry matching the current database,
                        // company and candidate code gets the new token, and the list is written
                        // back through the setting; with no match the list is written back
                        // unchanged.
                        if (App.miMainPage.SettingsService.Particularidades == "NOAWORK")
                        {
                            var listBBDDCandidatos = App.miMainPage.SettingsService.BBDDEmpresasGuardadas;

                            int index = -1;

                            index = listBBDDCandidatos.IndexOf(h => h.BBDD == App.miMainPage.SettingsService.BBDD && h.Empresa == App.miMainPage.SettingsService.Empresa && h.CodigoCandidato == App.miMainPage.SettingsService.CodigoCandidato);

                            if (index >= 0)
                            {
                                listBBDDCandidatos[index].TokenUsuario = respuesta.Split("|")[1];
                            }

                            App.miMainPage.SettingsService.BBDDEmpresasGuardadas = listBBDDCandidatos;
                        }

                        // The settings keep the encrypted password, not the plain text, and both
                        // change-request flags are cleared. Only after the page is popped is the
                        // main page shown again and its menu rebuilt.
                        App.miMainPage.SettingsService.Password = fg.Encrypt(Password.Value);
                        App.miMainPage.SettingsService.SolicitarCambioContra = false;
                        App.miMainPage.SettingsService.TokenAcceso = respuesta.Split("|")[1];
                        App.miMainPage.SettingsService.Obligatorio = false;
                        await App.miMainPage.NavigationService.PopAsync();
                        App.miMainPage.Oculta(false);
                        App.miMainPage.GenerarMenu();
                    }
                    else
                    {
                        // Any other answer is shown using the text after its first dash, the same
                        // way ValidatePassword reads "KO-" replies.
                        await App.miMainPage.DisplayAlert("¡Atención!", respuesta.Split('-')[1], "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "Ha ocurrido un problema inesperado intentando actualizar tu contraseña.", "Ok");
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
