/*
 * Shows the candidate's "my data" hub page, where each tapped section opens a shared loading popup
 * and then navigates to that section's route. The popup is stored in the shared
 * App.miMainPage.popup slot and closed later by imagePerfil_Loaded, which also loads the profile
 * picture from the Base64 string in settings. OnAppearing copies settings flags into the view
 * model every time the page shows, so visibility reflects the current settings. A photo popup, an
 * error popup and a loading popup are opened or closed by handlers here. Every handler swallows
 * its exceptions, so failures leave the screen unchanged rather than crashing.
 */
using EvvoVan.Controls;
using EvvoVan.Helpers;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels;
using EvvoVan.ViewModels.MisDatos;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Layouts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace EvvoVan.Views.Datos;

public partial class MisDatosPage : ContentPage
{
    /// <summary>
    /// Decoded profile picture, kept in a field so the stream factory in imagePerfil_Loaded can
    /// build a fresh MemoryStream each time the image source is read.
    /// </summary>
    private byte[] bytesImagenCandidato;
    /// <summary>
    /// Same instance as BindingContext, so flags set here reach the XAML bindings.
    /// </summary>
    private MisDatosViewModel viewModel;

    public MisDatosPage()
    {
        try
        {
            // Must run before popUpFotografia or imagePerfil are touched, since named XAML
            // elements are null until then.
            InitializeComponent();
            BindingContext = viewModel = new MisDatosViewModel();

            viewModel.UpdateImagenAction += () =>
            {
                App.miMainPage.ActualizarImagenCandidato(imagePerfil);
                App.miMainPage.ActualizarImagenCandidato(imagePerfil);
                App.miMainPage.ActualizarImagenCandidato(null);
            };

            // The photo popup is at least as wide as the main display's width in device-independent units.
            popUpFotografia.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Runs on every appearance, not just the first, so settings changed on other pages are picked
    /// up when the user returns.
    /// </summary>
    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            if (viewModel != null)
            {
                // Clothing, IRPF and email-verification flags come from settings, and
                // EmailSinVerificar is the negation, e.g. EmailVerificado false gives true.
                viewModel.HayVestuario = App.miMainPage.SettingsService.HayVestuario;
                viewModel.HayIRPF = App.miMainPage.SettingsService.HayIRPF;
                viewModel.EmailSinVerificar = !App.miMainPage.SettingsService.EmailVerificado;
            }

            // Configures the bottom menu with the inverted worker flag and 1, which is presumably
            // the highlighted entry index.
            menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador, 1);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Public entry point so other code can push the current imagePerfil into the main page's
    /// candidate image.
    /// </summary>
    public void LlamaAActualizarImagen()
    {
        try
        {
            App.miMainPage.ActualizarImagenCandidato(imagePerfil);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Navigation handlers share one sequence: create a loading popup with a section label, store
    /// it in the shared slot, show it, wait 120 ms, then navigate.
    /// </summary>
    private async void DatosGeneralesButton_TappedAsync(object sender, EventArgs e)
    {
        IDictionary<string, object> routeParameters = new Dictionary<string, object>();

        try
        {
            App.miMainPage.popup = new PopupContentView("Mis Datos...");
            this.ShowPopup(App.miMainPage.popup);

            // Yields to the UI for 120 ms so the popup can be drawn before the navigation call
            // starts.
            await Task.Delay(120);

            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActDatos.PageRoute, routeParameters, true, false); ;
        }
        catch (Exception)
        {
        }
    }

    private void FotografiaButton_Tapped(object sender, EventArgs e)
    {
        try
        {
            popUpFotografia.IsOpen = true;
        }
        catch (Exception)
        {
        }
    }

    private async void CVButton_Tapped(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.popup = new PopupContentView("Mi Currículum...");
            this.ShowPopup(App.miMainPage.popup);

            await Task.Delay(120);

            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActCurriculum.PageRoute, null, true, false);
        }
        catch (Exception)
        {
        }
    }

    private async void ClasificacionButton_Tapped(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.popup = new PopupContentView("Mi Clasificación...");
            this.ShowPopup(App.miMainPage.popup);

            await Task.Delay(120);

            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActClasificacion.PageRoute, null, true, false);
        }
        catch (Exception)
        {
        }
    }

    private async void EstudiosButton_Tapped(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.popup = new PopupContentView("Mis Estudios...");
            this.ShowPopup(App.miMainPage.popup);

            await Task.Delay(120);

            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageEstudios.PageRoute, null, true, false);
        }
        catch (Exception)
        {
        }
    }

    private async void IdiomasButton_Tapped(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.popup = new PopupContentView("Mis Idiomas...");
            this.ShowPopup(App.miMainPage.popup);

            await Task.Delay(120);

            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageIdiomas.PageRoute, null, true, false);
        }
        catch (Exception)
        {
        }
    }

    private async void ExperienciaButton_Tapped(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.popup = new PopupContentView("Mis Experiencias...");
            this.ShowPopup(App.miMainPage.popup);

            await Task.Delay(120);

            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageExperiencia.PageRoute, null, true, false);
        }
        catch (Exception)
        {
        }
    }


    private async void VestuarioButton_Tapped(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.popup = new PopupContentView("Mi Vestuario...");
            this.ShowPopup(App.miMainPage.popup);

            await Task.Delay(120);

            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageVestuario.PageRoute, null, true, false);
        }
        catch (Exception)
        {
        }
    }


    /// <summary>
    /// Asks before sending, and only on "SÍ" requests a welcome/verification email for this
    /// candidate's code, database and company.
    /// </summary>
    private async void ImgBtnVerificar_Clicked(object sender, EventArgs e)
    {
        try
        {
            IDataRegister DataRegister = new DataRegister();

            // Takes the third merged resource dictionary for the app name; with fewer than three
            // dictionaries this throws before any dialog appears, and the catch hides it.
            ResourceDictionary resourceStrings = Application.Current.Resources.MergedDictionaries.ElementAt(2);

            if (await DisplayAlert("Verificación del correo electrónico", "Todavía no has verificado tu correo electrónico. ¿Quieres verificarlo ahora?", "SÍ", "NO, verificar más tarde"))
            {
                string resultado = await DataRegister.GetEmailBienvenida(App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.BBDD, App.miMainPage.SettingsService.Empresa);

                // The service answer is ';'-separated and only a first field of exactly "OK"
                // counts as success, e.g. "OK;sent" succeeds while "ERROR;timeout" or "ok" shows
                // the failure message.
                if (resultado.Split(';')[0].Equals("OK"))
                {
                    await DisplayAlert(resourceStrings["NombreAPP"].ToString(), "¡Correo de verificación enviado con éxito!", "Aceptar");
                }
                else
                {
                    await DisplayAlert(resourceStrings["NombreAPP"].ToString(), "No se ha podido enviar el correo de verificación. Inténtalo de nuevo más tarde.", "Aceptar");
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private async void DatosIRPFButton_Tapped(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.popup = new PopupContentView("Mis Datos IRPF...");
            this.ShowPopup(App.miMainPage.popup);

            await Task.Delay(120);

            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageDatosIRPF.PageRoute, null, true, false);
        }
        catch (Exception)
        {
        }
    }

    private void btnCancelar_Clicked(object sender, EventArgs e)
    {
        try
        {
            popUpFotografia.IsOpen = false;
        }
        catch (Exception)
        {
        }
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            popUpError.IsOpen = false;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Vetoes closing the loading popup while the view model reports IsBusy, so it stays up until
    /// the work finishes.
    /// </summary>
    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            if (viewModel != null && viewModel.IsBusy)
            {
                e.Cancel = true;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Runs when the image control loads, which is also the point where the loading popup shown by
    /// the navigation handlers is dismissed.
    /// </summary>
    private void imagePerfil_Loaded(object sender, EventArgs e)
    {
        try
        {
            // A non-empty setting is treated as a Base64 picture; an invalid string throws
            // FormatException, and the catch then skips both the image and the popup closing.
            if (!String.IsNullOrEmpty(App.miMainPage.SettingsService.ImagenCandidato))
            {
                bytesImagenCandidato = Convert.FromBase64String(App.miMainPage.SettingsService.ImagenCandidato);
                imagePerfil.Source = ImageSource.FromStream(() => new MemoryStream(bytesImagenCandidato));
            }
            else
            {
                // Falls back to the bundled placeholder asset when no picture is stored.
                imagePerfil.Source = "user_primary.png";
            }

            if (App.miMainPage.popup != null)
            {
                // CloseAsync is not awaited, and the slot is cleared right away so later handlers
                // start from an empty slot.
                App.miMainPage.popup.CloseAsync();
                App.miMainPage.popup = null;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Pushes the image to the main page twice, then clears it with null, the same order as
    /// UpdateImagenAction in the constructor.
    /// </summary>
    private void ActualizarImagenPerfil()
    {
        App.miMainPage.ActualizarImagenCandidato(imagePerfil);
        App.miMainPage.ActualizarImagenCandidato(imagePerfil);
        App.miMainPage.ActualizarImagenCandidato(null);
    }
}
