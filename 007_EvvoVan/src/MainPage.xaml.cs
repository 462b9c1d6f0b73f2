/*
 * Code-behind for the home screen. It builds a view model, registers it on the shared
 * App.miMainPage object, and reacts to the model's UpdateMapa and UpdateMenuInferior events by
 * switching the map frames and customising the bottom menu. Button handlers navigate through the
 * shared NavigationService, some of them passing parameters in one reused dictionary. Loading
 * starts when a BoxView is loaded: a background task starts the session, requests push access,
 * loads data, closes the loading popup and records the access token it loaded with. OnAppearing
 * compares that token with the current one to reload after a connection change, and may redirect
 * when settings mark something as obligatory.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using EvvoVan.Controls;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Pages;
using EvvoVan.Services.Interfaces;
using CommunityToolkit.Maui.Core;
using DevExpress.Maui.Controls;
using Microsoft.Extensions.DependencyInjection;
using Shiny;
using Shiny.Hosting;
using Shiny.Push;

namespace EvvoVan
{
    public partial class MainPage : ContentPage
    {
        bool bCargadoInicialmente = false;
        /// <summary>
        /// Access token that was current when the last background load finished, and empty when no
        /// load is recorded. It is set at the end of the BoxView_Loaded task, cleared on Unloaded
        /// and compared in OnAppearing.
        /// </summary>
        string sTokenCargadoInicialmente = "";
        MainPageViewModel viewModel;
        IDataPresencias dataPresencias;

        /// <summary>
        /// One dictionary shared by several handlers. Each handler clears it before adding keys,
        /// because Add throws on a key left over from an earlier tap.
        /// </summary>
        private IDictionary<string, object> routeParameters = new Dictionary<string, object>();

        public MainPage()
        {
            try
            {
                InitializeComponent();

                // One instance serves as the binding context, the local field and
                // App.miMainPage.MainPageViewModel, so code that reaches it through App.miMainPage
                // works on the model this page binds to.
                BindingContext = viewModel = App.miMainPage.MainPageViewModel = new MainPageViewModel();

                // Resolved once from MauiProgram.Services and used only for the contract lookup in
                // btnNuevoParte_Clicked.
                dataPresencias = MauiProgram.Services.GetService<IDataPresencias>();

                // Taken off screen, the page loads again once shown (BoxView_Loaded), so meanwhile
                // it holds no loaded token.
                Unloaded += (s, e) => sTokenCargadoInicialmente = "";

                // The no-map frame shows when there is no map object or its Mapa string is blank;
                // otherwise the offers frame shows and the base64 image is decoded.
                viewModel.UpdateMapa += () =>
                {
                    if (viewModel.MapaOfertas == null || string.IsNullOrWhiteSpace(viewModel.MapaOfertas.Mapa))
                    {
                        frameOfertas.IsVisible = false;
                        frameNoMapa.IsVisible = true;
                    }
                    else
                    {
                        frameOfertas.IsVisible = true;
                        frameNoMapa.IsVisible = false;

                        // Clears the previous image before the new stream source is assigned.
                        imageMapa.Source = null;
                        // The factory decodes viewModel.MapaOfertas.Mapa at the moment the stream
                        // is requested, not when this handler ran, and returns a new MemoryStream
                        // each time.
                        imageMapa.Source = ImageSource.FromStream(() =>
                        {
                            return new MemoryStream(Convert.FromBase64String(viewModel.MapaOfertas.Mapa));
                        });
                    }
                };

                viewModel.UpdateMenuInferior += () =>
                {
                    // The first argument is true when the settings say the user is not a worker;
                    // the second is always 0 here.
                    menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador, 0);
                };
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// None of the three animations is awaited, so the handler returns at once: the button
        /// turns to 90 degrees over 250 ms and the stack fades to 0.3 and back to 1.
        /// </summary>
        private void btnFlotante_Clicked(object sender, EventArgs e)
        {
            try
            {
                btnFlotante.RotateTo(90, 250);
                verticalStackLayout.FadeTo(0.3, 100);
                verticalStackLayout.FadeTo(1, 100);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rotation tracks the expander: 90 degrees when collapsed and 0 when expanded, each over
        /// 250 ms.
        /// </summary>
        private async void Expander_ExpandedChanged(object sender, ExpandedChangedEventArgs e)
        {
            try
            {
                if (!e.IsExpanded)
                {
                    await btnFlotante.RotateTo(90, 250);
                }
                else
                {
                    await btnFlotante.RotateTo(0, 250);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private async void btnCalendario_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // The two flags are false, false here; the validation, attachment and partes
                // routes pass true as the first flag instead.
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCalendario.PageRoute, null, false, false);
            }
            catch (Exception ex)
            {
            }
        }

        private async void btnFirma_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageFirmaDocs.PageRoute, null, false, false);
            }
            catch (Exception)
            {
                // If the first navigation throws, the same route is tried again with the last flag
                // set to true, and a second failure is discarded.
                try
                {
                    //Eliminamos página
                    await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageFirmaDocs.PageRoute, null, false, true);
                }
                catch (Exception ex)
                {
                }
            }
        }

        private async void btnValidacion_Clicked(object sender, EventArgs e)
        {
            try
            {
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PagePresValidacionPresencias.PageRoute, null, true, false);
            }
            catch (Exception)
            {
            }
        }

        private async void btnRegistroHoras_Clicked(object sender, EventArgs e)
        {
            try
            {
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageRegistroHoras.PageRoute, null, false, false);
            }
            catch (Exception)
            {
            }
        }

        private async void btnOfertas_Clicked(object sender, EventArgs e)
        {
            try
            {
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageOfertas.PageRoute, null, false, false);
            }
            catch (Exception)
            {
            }
        }

        private async void btnAdjuntarDocumentación_Clicked(object sender, EventArgs e)
        {
            try
            {
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActSubDocumentos.PageRoute, null, true, false);
            }
            catch (Exception)
            {
            }
        }

        private async void btnNuevoFichaje_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Opens the same route as btnRegistroHoras_Clicked, but with FICHAJE set to true
                // instead of no parameters.
                routeParameters.Clear();
                routeParameters.Add("FICHAJE", true);
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageRegistroHoras.PageRoute, routeParameters, false, false);
            }
            catch (Exception)
            {
            }
        }

        private async void btnNuevoParte_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Only the "CRIT" value, compared without regard to case, triggers the contract
                // lookup. Any other value goes straight to the partes screen with no parameters.
                if (App.miMainPage.SettingsService.Particularidades.ToUpper() == "CRIT")
                {
                    routeParameters.Clear();
                    ObservableCollection<ContratoActivo> lContratos = await dataPresencias.GetSeleccionContrato(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador, (int)CapturaSeleccioneon.PageTypeActivity.Partes);
                    // One entry whose Mensaje contains "KO" is treated as an error report, and the
                    // alert shows the text after the first '-'. For example, "KO-Sin conexión"
                    // shows "Sin conexión".
                    if (lContratos.Count == 1 && lContratos[0].Mensaje != null && lContratos[0].Mensaje.Contains("KO"))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los contratos: " + lContratos[0].Mensaje.Split('-')[1], "Ok");
                    }
                    else if (lContratos.Count > 1)
                    {
                        routeParameters.Add("TIPO", ((int)CapturaSeleccioneon.PageTypeActivity.Partes).ToString());
                        routeParameters.Add("CONTRATOS", lContratos);
                        routeParameters.Add("ORIGEN", "PARTES");
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaSeleccione.PageRoute, routeParameters, true, false);
                    }
                    else if (lContratos.Count == 1)
                    {
                        routeParameters.Add("CONTRATOUNICO", lContratos[0]);
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PagePresConsultaPartes.PageRoute, routeParameters, true, false);
                    }
                    else
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No puede grabar nuevos partes, porque no tiene ningún contrato activo", "Ok");
                    }
                }
                else
                {
                    await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PagePresConsultaPartes.PageRoute, null, true, false);
                }
            }

            catch (Exception)
            {
            }
        }

        private async void btnFirmar_Clicked(object sender, EventArgs e)
        {
            try
            {
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageFirmaDocs.PageRoute, null, false, false);
            }
            catch (Exception)
            {
            }
        }

        private async void btnNotificaciones_Clicked(object sender, EventArgs e)
        {
            try
            {
                routeParameters.Clear();
                // NOTIFICACION is false because this opening comes from the button rather than
                // from a notification.
                routeParameters.Add("NOTIFICACION", false);
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageNotificaciones.PageRoute, routeParameters, false, false);
            }
            catch (Exception)
            {
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                // Back from a change of connection without leaving the screen, the page loads the
                // session switched to.
                if (App.miMainPage.HuboCambioConexion && sTokenCargadoInicialmente != "" && sTokenCargadoInicialmente != App.miMainPage.SettingsService.TokenAcceso)
                    BoxView_Loaded(null, null);

                // Redirection happens only after a successful login, when settings mark it as
                // obligatory and no password change is pending. IsBusy stays true while it runs.
                if (viewModel.LoginCorrecto && App.miMainPage.SettingsService.Obligatorio && !App.miMainPage.SettingsService.SolicitarCambioContra)
                {
                    viewModel.IsBusy = true;

                    //Qupiro redireccionar
                    await App.miMainPage.fg.Redirect(true, "");

                    //No modifcamos esta propiedad, una vez la pongamos a false ya no hay redireccion
                    if (!App.miMainPage.SettingsService.Obligatorio)
                    {
                        // Runs only if the redirect itself set Obligatorio to false.
                        App.miMainPage.bSePuedeOcultarNavBar = false;
                    }
                }

                // The pending-signature and pending-validation flags are copied from settings each
                // time the page appears.
                viewModel.HayDocumentosPendientesFirma = App.miMainPage.SettingsService.HayDocumentosPendientesFirma;
                viewModel.HayPresenciasPendientesValidacion = App.miMainPage.SettingsService.HayPresenciasPendientesValidacion;
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // The finally block resets IsBusy and calls base.OnAppearing even when the
                // redirect throws.
                viewModel.IsBusy = false;

                base.OnAppearing();
            }
        }

        /// <summary>
        /// Called by the BoxView's Loaded event and also from OnAppearing with null arguments after
        /// a session switch.
        /// </summary>
        private async void BoxView_Loaded(object sender, EventArgs e)
        {
            try
            {
                // No load starts while a redirect is awaited or the session is closing.
                if (viewModel != null && !App.miMainPage.EsperaRedirect && !App.miMainPage.CerrandoSesion)
                {
                    // The task is not awaited, so the handler returns at once and the work runs on
                    // the thread pool. Exceptions inside it do not reach the catch below.
                    Task.Run(async () =>
                    {
                        await viewModel.InicioSesion();

                        // Not awaited, so push registration runs alongside CargaDatos rather than
                        // before it.
                        CompruebaRegistroNotificaciones();
                       
                        //Llamamos al método de cargar los datos para no tener que esperarnos
                        await viewModel.CargaDatos();

                        //Ocultamos la pantalla de carga
                        if (App.miMainPage.popup != null)
                        {
                            // The popup is closed on the main thread because this code runs on a
                            // pool thread. Nulling it makes later loads skip the close.
                            await MainThread.InvokeOnMainThreadAsync(() => App.miMainPage.popup.CloseAsync());
                            App.miMainPage.popup = null;
                        }

                        //Marcamos que ya hemos cargado la bandeja con el token actual
                        sTokenCargadoInicialmente = App.miMainPage.SettingsService.TokenAcceso;
                    });
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Asks the Shiny push manager for access. Only an Available status stores the registration
        /// token in settings; any other status leaves the stored token unchanged.
        /// </summary>
        public async Task CompruebaRegistroNotificaciones()
        {
            try
            {
                //Registramos las notificaciones
                PushAccessState result = await Host.Current.Services.GetService<IPushManager>().RequestAccess();

                //Comprueba si se ha otorgado el permiso
                if (result.Status == AccessState.Available)
                {
                    //Token generado en Firebase
                    string sToken = result.RegistrationToken;
                    // Writes the token to the console output.
                    System.Console.WriteLine("TOKEN FIREBASE: " + sToken);

                    App.miMainPage.SettingsService.TokenNotificaciones = sToken;
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
