/*
 * Code-behind for a contact page. The constructor builds a ContactarViewModel over a DataContactar
 * source, sizes the error popup and configures the bottom menu. The back button's Loaded event
 * triggers the view model's data load and closes any popup left open on the main page. Five tap
 * handlers play a short fade, then open a social network URL taken from the view model in the
 * system browser. OnAppearing resets the form after a request has been sent, and together with
 * OnDisappearing it switches the Android soft-input mode between Pan and Resize. Nearly all bodies
 * sit in catch-all blocks that discard exceptions, so failures leave the page unchanged without
 * notice.
 */
namespace EvvoVan.Views.Configuracion;
using System.ComponentModel;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using EvvoVan.ViewModels.Contactar;
using DevExpress.Maui.Editors;

public partial class ContactarPage : ContentPage
    {
        /// <summary>
        /// Stays null if InitializeComponent throws before the assignment below, which is why every
        /// handler checks it for null.
        /// </summary>
        ContactarViewModel viewModel;
        public ContactarPage()
        {
            try
            {
                InitializeComponent();

                Title = App.miMainPage.SettingsService.NombreContactar;
                BindingContext = viewModel = new ContactarViewModel(new Services.Data.DataContactar());
                // Pixel width divided by density gives device-independent units, so the popup
                // spans the screen: for example, 1080 px at density 2.75 gives about 393 units.
                popUpError.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
                // Personalizar receives true when EsTrabajador is false.
                menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador);
            }
            catch (Exception) { }
        }

        private async void StackFacebookTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            try
            {
                if (viewModel != null)
                {
                    ((StackLayout)sender).Opacity = 1;
                    // Fades to 0.3 and back over 100 ms each, so there are about 200 ms of
                    // feedback before the browser opens.
                    await ((StackLayout)sender).FadeTo(0.3, 100);
                    await ((StackLayout)sender).FadeTo(1, 100);
                    // An empty, malformed or null URL makes the Uri constructor throw, and the
                    // catch then skips opening the browser.
                    Uri faceUri = new Uri(viewModel.UrlFacebook);
                    await Browser.OpenAsync(faceUri, BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same fade-and-open sequence as the Facebook handler, using UrlLinkedIn.
        /// </summary>
        private async void StackLinkedInTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            try
            {
                if (viewModel != null)
                {
                    ((StackLayout)sender).Opacity = 1;
                    await ((StackLayout)sender).FadeTo(0.3, 100);
                    await ((StackLayout)sender).FadeTo(1, 100);
                    Uri faceUri = new Uri(viewModel.UrlLinkedIn);
                    await Browser.OpenAsync(faceUri, BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception) { }
        }

        private async void StackTwitterTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            try
            {
                if (viewModel != null)
                {
                    ((StackLayout)sender).Opacity = 1;
                    await ((StackLayout)sender).FadeTo(0.3, 100);
                    await ((StackLayout)sender).FadeTo(1, 100);
                    Uri faceUri = new Uri(viewModel.UrlTwitter);
                    await Browser.OpenAsync(faceUri, BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception) { }
        }

        private async void StackInstagramTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            try
            {
                if (viewModel != null)
                {
                    ((StackLayout)sender).Opacity = 1;
                    await ((StackLayout)sender).FadeTo(0.3, 100);
                    await ((StackLayout)sender).FadeTo(1, 100);
                    Uri faceUri = new Uri(viewModel.UrlInstagram);
                    await Browser.OpenAsync(faceUri, BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception) { }
        }

        private async void StackYoutubeTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            try
            {
                if (viewModel != null)
                {
                    ((StackLayout)sender).Opacity = 1;
                    await ((StackLayout)sender).FadeTo(0.3, 100);
                    await ((StackLayout)sender).FadeTo(1, 100);
                    Uri faceUri = new Uri(viewModel.UrlYoutube);
                    await Browser.OpenAsync(faceUri, BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Copies the HelpText of the editor whose error icon was tapped into lblError. A sender of
        /// any other type keeps the previous text, but the popup still opens.
        /// </summary>
        private void ErrorIconClicked(object sender, EventArgs e)
        {
            try
            {
                if (sender is TextEdit)
                {
                    lblError.Text = ((TextEdit)sender).HelpText;
                }
                else if (sender is ComboBoxEdit)
                {
                    lblError.Text = ((ComboBoxEdit)sender).HelpText;
                }
                else if (sender is DateEdit)
                {
                    lblError.Text = ((DateEdit)sender).HelpText;
                }
                else if (sender is MultilineEdit)
                {
                    lblError.Text = ((MultilineEdit)sender).HelpText;
                }
                popUpError.IsOpen = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Clears the message and closes the error popup opened by ErrorIconClicked.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                lblError.Text = "";
                popUpError.IsOpen = false;
            }
            catch (Exception) { }
        }

        private void btnVolver_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The returned task is not awaited, so the handler returns straight away.
                App.miMainPage.NavigationService.PopAsync();
            }
            catch (Exception) { }
        }

        private void btnVolver_Loaded(object sender, EventArgs e)
        {
            try
            {
                if (viewModel != null)
                {
                    // Data is loaded once the back button has loaded into the page, not in the
                    // constructor.
                    viewModel.CargaDatos();
                }
                if (App.miMainPage.popup != null)
                {
                    // CloseAsync is not awaited. The shared reference is cleared at once so a
                    // later page does not try to close the same popup again.
                    App.miMainPage.popup.CloseAsync();
                    App.miMainPage.popup = null;
                }
            }
            catch (Exception) { }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Se estaba enviando 2 veces. Así solo se envía una
                if (viewModel != null && viewModel.SolicitudEnviada == true)
                {
                    // The flag is cleared before the reset below, so the reset runs only once for
                    // each sent request.
                    viewModel.SolicitudEnviada = false;

                    // Seleccionamos el motivo seleccionado por defecto y recargamos la pantalla
                    if (viewModel != null && viewModel.MotivosCollection.Count > 0)
                    {
                        viewModel.SelectedMotivo = viewModel.MotivosCollection[0];
                        // Reasons marked Anonimo hide the email and phone fields.
                        viewModel.CorreoTlfVisible = viewModel.SelectedMotivo.Anonimo ? false : true;

                        // Attachment controls are shown only when Particularidades, upper-cased,
                        // equals the literal checked here; otherwise they are always hidden.
                        if (App.miMainPage.SettingsService.Particularidades.ToUpper() == "PERSONAL7")
                        {
                            viewModel.AdjuntoVisible = viewModel.SelectedMotivo.AdjuntarArchivo;
                            // Ensures a trailing colon. For example, "Factura" becomes "Factura:",
                            // "Factura:" stays the same, and blank text falls back to "Documento
                            // adjunto:".
                            viewModel.TextoAdjunto = string.IsNullOrWhiteSpace(viewModel.SelectedMotivo.TextoAuxiliar) ? "Documento adjunto:" :
                                viewModel.SelectedMotivo.TextoAuxiliar + (viewModel.SelectedMotivo.TextoAuxiliar.EndsWith(':') ? "" : ":");
                        }
                        else
                        {
                            viewModel.AdjuntoVisible = false;
                        }
                    }
                }
                // Pan shifts the window when the keyboard opens instead of resizing the layout.
                // OnDisappearing restores Resize for the other pages.
                Microsoft.Maui.Controls.Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
            }
            catch (Exception) { }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            try
            {
                Microsoft.Maui.Controls.Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Cancels closing the loading popup while the view model is busy, so it cannot be
        /// dismissed during an operation.
        /// </summary>
        private void popUpCargando_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (viewModel != null && viewModel.IsBusy)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception) { }
        }
    }
