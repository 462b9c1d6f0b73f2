using CommunityToolkit.Maui.Views;
using EvvoVan.Controls;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Navigation;
using EvvoVan.Services.Settings;
using EvvoVan.ViewModels;

namespace EvvoVan
{
    /// <summary>
    /// The app's Shell and the hub the rest of the code reaches through App.miMainPage: session
    /// state (Login and the login/logout flags), settings and navigation services, the side menu
    /// (AppShellViewModel) and the loading popup. Its items keep fixed indices that the code uses:
    /// 0 the anonymous entry (SplashPage), 1 job offers, 2 the main page, 12 the profile and 15
    /// the connection page.
    /// </summary>
    public partial class AppShell : Shell
    {
        public ISettingsService SettingsService { get; private set; }
        public INavigationService NavigationService { get; private set; }
        public AppShellViewModel ViewModel { get; private set; }
        public FuncionesGlobales fg { get; private set; }

        /// <summary>
        /// The current session's login data; null with no session (LimpiarSesion clears it).
        /// </summary>
        public Login Login { get; set; }
        public MainPageViewModel MainPageViewModel { get; set; }
        public PopupContentView popup { get; set; }

        public bool EnProcesoLogin { get; set; }
        public bool LoginActivado { get; set; }
        public bool CerrandoSesion { get; set; }
        public bool EsperaRedirect { get; set; }
        public bool HuboCambioConexion { get; set; }
        public string NombreEmpresaActualParaCambioConexion { get; set; } = "";

        /// <summary>
        /// While true, Oculta also hides the navigation bar; the main page sets it to false once no
        /// mandatory steps remain.
        /// </summary>
        public bool bSePuedeOcultarNavBar { get; set; } = true;

        private bool bIniciado = false;

        public AppShell()
        {
            // Handed out as soon as it exists: the pages and services created from here already use it.
            App.miMainPage = this;

            InitializeComponent();

            SettingsService = MauiProgram.Services.GetService<ISettingsService>();
            NavigationService = MauiProgram.Services.GetService<INavigationService>();
            fg = new FuncionesGlobales();

            BindingContext = ViewModel = MauiProgram.Services.GetService<AppShellViewModel>();

            AgregarItems();

            // With a stored session it starts on the main page, which logs in again when it opens;
            // without one, on the welcome page (item 0), with the signed-out menu.
            if (!string.IsNullOrEmpty(SettingsService.TokenAcceso))
            {
                EnProcesoLogin = true;
                CurrentItem = Items[2];
            }
            else
                ViewModel.RefrescarMenuUsuario();
        }

        #region ITEMS
        /// <summary>
        /// Adds the items in the order of their indices (see the class header), then the menu
        /// entries. Each item shows the page of its route, created by the service container with
        /// its view model; it shows in the side menu as the given AppShellViewModel property says.
        /// </summary>
        private void AgregarItems()
        {
            AgregarItem(RoutesHelper.PageSplash, null);                                                                                 // 0
            AgregarItem(RoutesHelper.PageOfertas, nameof(AppShellViewModel.EsVisibleOfertas), nameof(AppShellViewModel.NombreOfertas)); // 1
            AgregarItem(RoutesHelper.PageMain, nameof(AppShellViewModel.EsVisibleInicio));                                             // 2
            AgregarItem(RoutesHelper.PageNotificaciones, nameof(AppShellViewModel.EsVisibleNotificaciones));                           // 3
            AgregarItem(RoutesHelper.PageFirmaDocs, nameof(AppShellViewModel.EsVisibleFirma));                                         // 4
            AgregarItem(RoutesHelper.PageRegistroHoras, nameof(AppShellViewModel.EsVisiblePresencias));                                // 5
            AgregarItem(RoutesHelper.PageDocumentos, nameof(AppShellViewModel.EsVisibleDocs));                                         // 6
            AgregarItem(RoutesHelper.PageCalendario, nameof(AppShellViewModel.EsVisibleCalendario));                                   // 7
            AgregarItem(RoutesHelper.PageProduccion, nameof(AppShellViewModel.EsVisiblePartesProduccion));                             // 8
            AgregarItem(RoutesHelper.PageSolicitudesGlobal, nameof(AppShellViewModel.EsVisibleSolicitudes));                           // 9
            AgregarItem(RoutesHelper.PageSolicitudes, null);                                                                            // 10
            AgregarItem(RoutesHelper.PageVideos, nameof(AppShellViewModel.EsVisibleVideos));                                           // 11
            AgregarItem(RoutesHelper.PageDatos, nameof(AppShellViewModel.EsVisibleMiPerfil));                                          // 12
            AgregarItem(RoutesHelper.PageContactar, nameof(AppShellViewModel.EsVisibleContactar), nameof(AppShellViewModel.NombreContactar)); // 13
            AgregarItem(RoutesHelper.PageEmbedded, nameof(AppShellViewModel.EsVisibleOtrosModulos), nameof(AppShellViewModel.NombreOtrosModulos)); // 14
            AgregarItem(RoutesHelper.PageConexion, nameof(AppShellViewModel.EsVisibleConexion));                                       // 15

            MenuItem menuCambiarEmpresa = new MenuItem { Text = "Cambiar empresa", IconImageSource = "conectar_secondary.png" };
            menuCambiarEmpresa.Clicked += (s, e) => this.ShowPopup(new PopupCambioBDEmpresa());
            AgregarMenu(menuCambiarEmpresa, nameof(AppShellViewModel.EsVisibleCambiarEmpresa));

            MenuItem menuCerrarSesion = new MenuItem { Text = RoutesHelper.PageCerrarSesion.PageTitle, IconImageSource = "salir.png" };
            menuCerrarSesion.Clicked += async (s, e) => await NavigationService.NavigateToAsync(RoutesHelper.PageCerrarSesion.PageRoute, null, true, false);
            AgregarMenu(menuCerrarSesion, nameof(AppShellViewModel.EsVisibleMiPerfil));
        }

        private void AgregarItem(CustomRoute ruta, string sPropiedadVisible, string sPropiedadTitulo = null)
        {
            FlyoutItem item = new FlyoutItem
            {
                Title = ruta.PageTitle,
                Icon = ruta.PageIcon
            };
            item.Items.Add(new ShellContent
            {
                Title = ruta.PageTitle,
                Icon = ruta.PageIcon,
                Route = ruta.PageRoute,
                ContentTemplate = new DataTemplate(() => ActivatorUtilities.GetServiceOrCreateInstance(MauiProgram.Services, ruta.PageType))
            });

            if (sPropiedadVisible == null)
                item.FlyoutItemIsVisible = false;
            else
                item.SetBinding(BaseShellItem.FlyoutItemIsVisibleProperty, new Binding(sPropiedadVisible, source: ViewModel));

            if (sPropiedadTitulo != null)
                item.SetBinding(BaseShellItem.TitleProperty, new Binding(sPropiedadTitulo, source: ViewModel));

            Items.Add(item);
        }

        private void AgregarMenu(MenuItem menu, string sPropiedadVisible)
        {
            ShellItem item = menu;
            item.SetBinding(BaseShellItem.FlyoutItemIsVisibleProperty, new Binding(sPropiedadVisible, source: ViewModel));
            Items.Add(item);
        }
        #endregion

        /// <summary>
        /// The first time it shows, it starts the navigation (NavigationService.InitializeAsync: the
        /// main page with a stored session, the welcome page without one).
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (bIniciado)
                return;
            bIniciado = true;

            try
            {
                await NavigationService.InitializeAsync();
            }
            catch (Exception)
            {
            }
        }

        private async void Cabecera_Tapped(object sender, TappedEventArgs e)
        {
            try
            {
                // With no session, the header ("Iniciar sesión") leads to the log-in.
                if (Login == null || string.IsNullOrEmpty(Login.TokenAcceso))
                {
                    FlyoutIsPresented = false;
                    await NavigationService.NavigateToAsync(RoutesHelper.PageLogin.PageRoute, null, true, false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the side menu for the current login, on the UI thread. During a log-in it goes
        /// to the main page; during a log-out, to the welcome page.
        /// </summary>
        public void GenerarMenu()
        {
            Dispatcher.Dispatch(() => ViewModel.RefrescarMenuUsuario());
        }

        /// <summary>
        /// While logging in or while a mandatory step is pending, the side menu can't be opened and,
        /// if bSePuedeOcultarNavBar, the current page's navigation bar is hidden.
        /// </summary>
        public void Oculta(bool bOcultar)
        {
            Dispatcher.Dispatch(() =>
            {
                FlyoutBehavior = bOcultar ? FlyoutBehavior.Disabled : FlyoutBehavior.Flyout;

                if (bSePuedeOcultarNavBar && CurrentPage != null)
                    Shell.SetNavBarIsVisible(CurrentPage, !bOcultar);
            });
        }

        /// <summary>
        /// Closes the session: clears the stored data (and, with bVaciarEmpresasGuardadas, the
        /// sessions of the other companies), rebuilds the menu and makes the items anew (no page or
        /// bottom bar of the last user is left), on the welcome page.
        /// </summary>
        public void CerrarSesion(bool bVaciarEmpresasGuardadas)
        {
            try
            {
                CerrandoSesion = true;

                SettingsService.LimpiarSesion(bVaciarEmpresasGuardadas);
                Login = null;
                MainPageViewModel = null;
                LoginActivado = false;
                HuboCambioConexion = false;

                Dispatcher.Dispatch(() =>
                {
                    try
                    {
                        EnProcesoLogin = true;
                        ViewModel.RefrescarMenuUsuario();

                        FlyoutIsPresented = false;
                        FlyoutBehavior = FlyoutBehavior.Flyout;
                        Items.Clear();
                        AgregarItems();
                        CurrentItem = Items[0];
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        EnProcesoLogin = false;
                        CerrandoSesion = false;
                    }
                });
            }
            catch (Exception)
            {
                CerrandoSesion = false;
            }
        }

        /// <summary>
        /// Shows the candidate's stored photo in the side menu and, when given, in the given image;
        /// with no photo, the generic image.
        /// </summary>
        public void ActualizarImagenCandidato(Image imagen)
        {
            try
            {
                string sImagen = SettingsService.ImagenCandidato;

                if (Login != null)
                    Login.ImagenCandidato = sImagen;

                ImageSource origen;
                if (!string.IsNullOrEmpty(sImagen) && sImagen != "KO")
                {
                    byte[] bytes = Convert.FromBase64String(sImagen);
                    origen = ImageSource.FromStream(() => new MemoryStream(bytes));
                }
                else
                    origen = "user_gray.png";

                ViewModel.ImagenUsuario = null;
                ViewModel.ImagenUsuario = origen;

                if (imagen != null)
                {
                    imagen.Source = null;
                    imagen.Source = origen;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
