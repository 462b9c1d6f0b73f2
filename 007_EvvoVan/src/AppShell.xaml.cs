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
        /// Datos del login de la sesión actual; null sin sesión (LimpiarSesion lo vacía).
        /// </summary>
        public Login Login { get; set; }
        public MainPageViewModel MainPageViewModel { get; set; }
        public PopupContentView popup { get; set; }

        /// <summary>
        /// Navegación de páginas sin rutas de Shell (push y pop directos sobre la pila).
        /// </summary>
        public INavigation NativeNavigation => Navigation;

        public bool EnProcesoLogin { get; set; }
        public bool LoginActivado { get; set; }
        public bool CerrandoSesion { get; set; }
        public bool EsperaRedirect { get; set; }
        public bool HuboCambioConexion { get; set; }
        public string NombreEmpresaActualParaCambioConexion { get; set; } = "";

        /// <summary>
        /// Mientras es true, Oculta también esconde la barra de navegación; la página principal lo
        /// pone a false cuando ya no quedan pasos obligatorios.
        /// </summary>
        public bool bSePuedeOcultarNavBar { get; set; } = true;

        private bool bIniciado = false;

        public AppShell()
        {
            // Se entrega en cuanto existe: las páginas y servicios creados desde aquí ya lo usan.
            App.miMainPage = this;

            InitializeComponent();

            SettingsService = MauiProgram.Services.GetService<ISettingsService>();
            NavigationService = MauiProgram.Services.GetService<INavigationService>();
            fg = new FuncionesGlobales();

            BindingContext = ViewModel = MauiProgram.Services.GetService<AppShellViewModel>();

            AgregarItems();

            // Con una sesión guardada se empieza en la página principal, que vuelve a iniciar la
            // sesión al abrirse; sin ella, en la de bienvenida (item 0).
            if (!string.IsNullOrEmpty(SettingsService.TokenAcceso))
            {
                EnProcesoLogin = true;
                CurrentItem = Items[2];
            }
        }

        #region ITEMS
        /// <summary>
        /// Añade los items en el orden de sus índices (ver la cabecera de la clase) y después las
        /// entradas de menú. Cada item muestra la página de su ruta, creada por el contenedor de
        /// servicios con su view model; se ve en el menú lateral según la propiedad indicada de
        /// AppShellViewModel.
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
        /// La primera vez que se muestra arranca la navegación (NavigationService.InitializeAsync:
        /// la página principal con una sesión guardada, la de bienvenida sin ella).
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
                // Sin sesión, la cabecera ("Iniciar sesión") lleva al login.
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
        /// Rehace el menú lateral según el login actual, en el hilo de la interfaz. Durante un
        /// login lleva a la página principal; durante un cierre de sesión, a la de bienvenida.
        /// </summary>
        public void GenerarMenu()
        {
            Dispatcher.Dispatch(() => ViewModel.RefrescarMenuUsuario());
        }

        /// <summary>
        /// Mientras se inicia sesión o hay un paso obligatorio, el menú lateral no se puede abrir y,
        /// si bSePuedeOcultarNavBar, la barra de navegación de la página actual se oculta.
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
        /// Cierra la sesión: limpia los datos guardados (y, con bVaciarEmpresasGuardadas, las
        /// sesiones de otras empresas), rehace el menú y vuelve a la página de bienvenida.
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
                        CurrentItem = Items[0];
                        while (Navigation.NavigationStack.Count > 1)
                            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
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
        /// Muestra la fotografía guardada del candidato en el menú lateral y, si se pasa, en la
        /// imagen indicada; sin fotografía, la imagen genérica.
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
