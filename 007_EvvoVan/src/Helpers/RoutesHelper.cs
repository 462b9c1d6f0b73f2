/*
 * Sets up the app's page navigation. One extension method on the MAUI builder registers Shell
 * routes, page and view-model types, and the shared data services in the dependency-injection
 * container. A set of static CustomRoute fields describes each page by its type, route string,
 * icon file and title. RegistrarRutas reads PageRoute and PageType from those fields, so each
 * route string is computed once in a field initializer and reused both for registration and for
 * later navigation calls. NavegarMenuMovil maps a menu index either to opening the flyout or to
 * navigating to one of four of those routes through App.miMainPage.
 */
namespace EvvoVan.Helpers
{
    /// <summary>
    /// All members are static. The CustomRoute fields are initialized in textual order no later
    /// than the first read of one of them, which RegistrarRutas does on its first line. None of the
    /// initializers refers to another field, so their order has no effect on the values.
    /// </summary>
    public static class RoutesHelper
    {
        /// <summary>
        /// Extension method, called as builder.RegistrarRutas() during startup. It must run before
        /// the builder is built, because the service provider is created from the collection at
        /// that point. It does three kinds of registration. Routing.RegisterRoute ties a route
        /// string to a page Type so Shell can push that page by name. AddTransient gives a new page
        /// or view model on every resolution. AddSingleton maps an interface to one instance kept
        /// for the app's lifetime. Shell's route factory asks the service provider for a routed
        /// page type before creating it directly, so routed pages registered here can receive their
        /// dependencies through their constructors.
        /// </summary>
        public static void RegistrarRutas(this MauiAppBuilder mauiAppBuilder)
        {
            // The route string is Views_Configuracion_ConfiguracionPage, built in the
            // PageConfiguracion initializer. Shell keeps one factory per route string, and
            // registering a string already held by a different Type throws, so every PageRoute
            // passed to RegisterRoute must stay distinct.
            Routing.RegisterRoute(PageConfiguracion.PageRoute, PageConfiguracion.PageType);
            // Transient: each resolution of ConfiguracionPage builds a new page object, so page
            // state does not carry over from one resolution to the next. The order inside each
            // route/service pair does not matter, because routes go into Shell's static table and
            // the container is only used after it is built.
            mauiAppBuilder.Services.AddTransient<Views.Configuracion.ConfiguracionPage>();

            // EmbeddedPage is added to the container but gets no RegisterRoute call in this
            // method, so PageEmbedded.PageRoute is not made a Shell route here.
            mauiAppBuilder.Services.AddTransient<Views.Otros.EmbeddedPage>();

            // Registers the route Views_Otros_ActEmbeddedPage for ActEmbeddedPage.
            Routing.RegisterRoute(PageActEmbedded.PageRoute, PageActEmbedded.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Otros.ActEmbeddedPage>();

            // MisDatosPage is only added to the container. PageDatos.PageRoute, which
            // NavegarMenuMovil uses for index 1, is not passed to RegisterRoute in this method.
            mauiAppBuilder.Services.AddTransient<Views.Datos.MisDatosPage>();

            // Each of the three profile editing pages that follow gets its own route and a
            // transient registration: Views_Datos_ActCurriculumPage,
            // Views_Datos_ActClasificacionPage and Views_Datos_ActMisDatosPage.
            Routing.RegisterRoute(PageActCurriculum.PageRoute, PageActCurriculum.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.ActCurriculumPage>();
            Routing.RegisterRoute(PageActClasificacion.PageRoute, PageActClasificacion.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.ActClasificacionPage>();
            Routing.RegisterRoute(PageActDatos.PageRoute, PageActDatos.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.ActMisDatosPage>();

            // Registers the route Views_Datos_DatosIRPFPage. The descendant and ascendant editing
            // pages follow under the same Views_Datos_ prefix.
            Routing.RegisterRoute(PageDatosIRPF.PageRoute, PageDatosIRPF.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.DatosIRPFPage>();
            // ActDescendiente and ActAscendiente are page types without a Page suffix. nameof
            // copies the type name as it is, so their routes are Views_Datos_ActDescendiente and
            // Views_Datos_ActAscendiente.
            Routing.RegisterRoute(PageActDescendiente.PageRoute, PageActDescendiente.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.ActDescendiente>();
            Routing.RegisterRoute(PageActAscendiente.PageRoute, PageActAscendiente.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.ActAscendiente>();

            // List and editing pages come in pairs (Estudios, Experiencia and Idiomas). Both pages
            // of each pair get their own route, so either one can be pushed by name.
            Routing.RegisterRoute(PageEstudios.PageRoute, PageEstudios.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.EstudiosPage>();
            Routing.RegisterRoute(PageActEstudios.PageRoute, PageActEstudios.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.ActEstudiosPage>();

            Routing.RegisterRoute(PageExperiencia.PageRoute, PageExperiencia.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.ExperienciaPage>();
            Routing.RegisterRoute(PageActExperiencia.PageRoute, PageActExperiencia.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.ActExperienciaPage>();

            Routing.RegisterRoute(PageIdiomas.PageRoute, PageIdiomas.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.IdiomasPage>();
            Routing.RegisterRoute(PageActIdiomas.PageRoute, PageActIdiomas.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.ActIdiomasPage>();

            // VestuarioPage has a single route, Views_Datos_VestuarioPage, and no separate editing
            // page registered in this method.
            Routing.RegisterRoute(PageVestuario.PageRoute, PageVestuario.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Datos.VestuarioPage>();

            // Both pages registered here are types from Views.Otros. Their route strings come from
            // their descriptors, which use a Views_Datos_ prefix.
            Routing.RegisterRoute(PageNuevoCertificado.PageRoute, PageNuevoCertificado.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Otros.NuevoCertificadoPage>();
            Routing.RegisterRoute(PageSeleccionaContrato.PageRoute, PageSeleccionaContrato.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Otros.SeleccionaContratoPage>();

            // DocumentosPage is added to the container only. Its descriptor's route is not
            // registered in this method.
            mauiAppBuilder.Services.AddTransient<Views.Documentos.DocumentosPage>();

            // First of two routes for ActDocumentosPage: Views_Documentos_ActDocumentosPage.
            Routing.RegisterRoute(PageActDocumentos.PageRoute, PageActDocumentos.PageType);
            // A second route, Views_Documentos_ActDocumentosPage_1, maps to the same
            // ActDocumentosPage type. Two distinct strings pointing to the same type do not clash,
            // so callers can navigate to this page under either name. Each navigation still gets a
            // new transient page.
            Routing.RegisterRoute(PageActDocumentos.PageRoute + "_1", PageActDocumentos.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Documentos.ActDocumentosPage>();
            // Registers the route Views_Documentos_ActSubDocumentosPage for the page that creates
            // a sub-document.
            Routing.RegisterRoute(PageActSubDocumentos.PageRoute, PageActSubDocumentos.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Documentos.ActSubDocumentosPage>();

            // SplashPage is registered in the container only. PageSplash.PageRoute is not made a
            // route in this method.
            mauiAppBuilder.Services.AddTransient<Views.Inicio.SplashPage>();
            // Registers the login route Views_Login_LoginPage.
            Routing.RegisterRoute(PageLogin.PageRoute, PageLogin.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Login.LoginPage>();
            // DataLogin is also the singleton behind IDataLogin further down, and the two
            // registrations are independent. Asking for DataLogin gives a new object each time,
            // while asking for IDataLogin always returns the one shared object, so state held by
            // one is not seen by the other.
            mauiAppBuilder.Services.AddTransient<Services.Data.DataLogin>();

            // Only the single-chat page is routed (Views_Notificaciones_NotificacionesChatPage).
            // The chat list page on the next lines is added to the container only.
            Routing.RegisterRoute(PageChatNotificaciones.PageRoute, PageChatNotificaciones.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Notificaciones.NotificacionesChatPage>();
            mauiAppBuilder.Services.AddTransient<Views.Notificaciones.NotificacionesPage>();

            // OfertasEmpleoPage is added to the container only. NavegarMenuMovil navigates to its
            // descriptor's route for index 3.
            mauiAppBuilder.Services.AddTransient<Views.Ofertas.OfertasEmpleoPage>();

            // FirmaDocsPage is added to the container only. NavegarMenuMovil navigates to its
            // descriptor's route for index 2, while its detail pages below get routes under
            // Views_Firma_.
            mauiAppBuilder.Services.AddTransient<Views.Firma.FirmaDocsPage>();
            Routing.RegisterRoute(PageActFirmaDocs.PageRoute, PageActFirmaDocs.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Firma.ActFirmaDocsPage>();
            Routing.RegisterRoute(PageActSubFirmaDocs.PageRoute, PageActSubFirmaDocs.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Firma.ActSubFirmaDocsPage>();
            // Registers the route Views_Firma_RecMedicoPage, grouped with the other Firma pages.
            Routing.RegisterRoute(PageRecMedico.PageRoute, PageRecMedico.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Firma.RecMedicoPage>();

            // These three pages sit in Views.Otros and get the routes Views_Otros_FirmaIRPF,
            // Views_Otros_FirmaIBANPage and Views_Otros_FirmaCambioIRPFPage.
            Routing.RegisterRoute(PageFirmaIRPF.PageRoute, PageFirmaIRPF.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Otros.FirmaIRPF>();
            Routing.RegisterRoute(PageFirmaIBAN.PageRoute, PageFirmaIBAN.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Otros.FirmaIBANPage>();
            Routing.RegisterRoute(PageFirmaCambioIRPF.PageRoute, PageFirmaCambioIRPF.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Otros.FirmaCambioIRPFPage>();
            // Each of the three registration pages gets its own route:
            // Views_Register_RegisterPage, Views_Register_RegisterPage2 and
            // Views_Register_RegisterPage3.
            Routing.RegisterRoute(PageRegister.PageRoute, PageRegister.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Register.RegisterPage>();
            Routing.RegisterRoute(PageRegister2.PageRoute, PageRegister2.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Register.RegisterPage2>();
            Routing.RegisterRoute(PageRegister3.PageRoute, PageRegister3.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Register.RegisterPage3>();

            // RegistroHorasPage is added to the container only. Every sub-page that follows gets a
            // route under the Views_RegistroHoras_ prefix.
            mauiAppBuilder.Services.AddTransient<Views.RegistroHoras.RegistroHorasPage>();
            Routing.RegisterRoute(PageCapturaSeleccione.PageRoute, PageCapturaSeleccione.PageType);
            mauiAppBuilder.Services.AddTransient<Views.RegistroHoras.CapturaSeleccionePage>();
            Routing.RegisterRoute(PageCapturaMarcaje.PageRoute, PageCapturaMarcaje.PageType);
            mauiAppBuilder.Services.AddTransient<Views.RegistroHoras.CapturaMarcajePage>();
            Routing.RegisterRoute(PageCapturaPresencia.PageRoute, PageCapturaPresencia.PageType);
            mauiAppBuilder.Services.AddTransient<Views.RegistroHoras.CapturaPresenciaPage>();
            Routing.RegisterRoute(PageCapturaParte.PageRoute, PageCapturaParte.PageType);
            mauiAppBuilder.Services.AddTransient<Views.RegistroHoras.CapturaPartePage>();
            // The two query pages and the validation page get routes built from their type names,
            // for example Views_RegistroHoras_PresConsultaPartesPage.
            Routing.RegisterRoute(PagePresConsultaPartes.PageRoute, PagePresConsultaPartes.PageType);
            mauiAppBuilder.Services.AddTransient<Views.RegistroHoras.PresConsultaPartesPage>();
            Routing.RegisterRoute(PagePresConsultaMarcajes.PageRoute, PagePresConsultaMarcajes.PageType);
            mauiAppBuilder.Services.AddTransient<Views.RegistroHoras.PresConsultaMarcajesPage>();
            Routing.RegisterRoute(PagePresValidacionPresencias.PageRoute, PagePresValidacionPresencias.PageType);
            mauiAppBuilder.Services.AddTransient<Views.RegistroHoras.PresValidacionPresenciasPage>();

            // Both request list pages are added to the container only. The authorization and
            // editing pages that follow get routes.
            mauiAppBuilder.Services.AddTransient<Views.Solicitudes.SolicitudesPage>();
            mauiAppBuilder.Services.AddTransient<Views.Solicitudes.SolicitudesGlobalPage>();
            Routing.RegisterRoute(PageAutorizarSolicitudes.PageRoute, PageAutorizarSolicitudes.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Solicitudes.AutorizarSolicitudesPage>();
            Routing.RegisterRoute(PageActSolicitudes.PageRoute, PageActSolicitudes.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Solicitudes.ActSolicitudesPage>();
            Routing.RegisterRoute(PageActAutorizarSolicitudes.PageRoute, PageActAutorizarSolicitudes.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Solicitudes.ActAutorizarSolicitudesPage>();

            // Registers the route Views_Produccion_SeleccionaCentroPage. ProduccionPage right
            // after it gets a container entry only.
            Routing.RegisterRoute(PageSeleccionaCentro.PageRoute, PageSeleccionaCentro.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Produccion.SeleccionaCentroPage>();
            mauiAppBuilder.Services.AddTransient<Views.Produccion.ProduccionPage>();
            Routing.RegisterRoute(PagePartesProduccion.PageRoute, PagePartesProduccion.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Produccion.PartesProduccionPage>();

            // CalendarioPage and ContactarPage get container entries only, while CerrarSesionPage
            // below gets the route Views_Configuracion_CerrarSesionPage.
            mauiAppBuilder.Services.AddTransient<Views.Datos.CalendarioPage>();
            mauiAppBuilder.Services.AddTransient<Views.Configuracion.ContactarPage>();
            Routing.RegisterRoute(PageCerrarSesion.PageRoute, PageCerrarSesion.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Configuracion.CerrarSesionPage>();

            // VideosPage is added to the container only. The password-change page after it is
            // routed as Views_Login_CambiaContraPage.
            mauiAppBuilder.Services.AddTransient<Views.Videos.VideosPage>();
            Routing.RegisterRoute(PageCambiaContra.PageRoute, PageCambiaContra.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Login.CambiaContraPage>();

            // The last three pages are routed under Views_Otros_: RedirectPage, FirmaPage and
            // ConfirmaPINPage.
            Routing.RegisterRoute(PageRedirect.PageRoute, PageRedirect.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Otros.RedirectPage>();
            Routing.RegisterRoute(PageFirma.PageRoute, PageFirma.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Otros.FirmaPage>();
            Routing.RegisterRoute(PageConfirmaPIN.PageRoute, PageConfirmaPIN.PageType);
            mauiAppBuilder.Services.AddTransient<Views.Otros.ConfirmaPINPage>();

            // ViewModels
            mauiAppBuilder.Services.AddTransient<ViewModels.AppShellViewModel>();
            // View models are transient too, so each page that receives one through its
            // constructor gets its own instance. No view-model state is shared through the
            // container between pages or between visits.
            mauiAppBuilder.Services.AddTransient<ViewModels.Contactar.ContactarViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Documentos.DocumentosViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Documentos.ActDocumentosViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Documentos.ActSubDocumentosViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Inicio.SplashViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Login.LoginViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.CalendarioViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.MisDatosViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.ActMisDatosViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.ActCurriculumViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.ActClasificacionViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.EstudiosViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.ActEstudiosViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.IdiomasViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.ActIdiomasViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.ExperienciaViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.ActExperienciaViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.VestuarioViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.DatosIRPFViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.ActDescendienteViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.MisDatos.ActAscendienteViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Otros.NuevoCertificadoViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Otros.SeleccionaContratoViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Notificaciones.ConfiguracionViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Ofertas.CardDataViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Register.RegisterViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Register.RegisterViewModel2>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Register.RegisterViewModel3>();
            mauiAppBuilder.Services.AddTransient<ViewModels.RegistroHoras.RegistroHorasViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.RegistroHoras.CapturaPresenciaViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.RegistroHoras.CapturaParteViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.RegistroHoras.CapturaSeleccioneViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.RegistroHoras.CapturaMarcajeViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.RegistroHoras.PresConsultaPartesViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.RegistroHoras.PresConsultaMarcajesViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.SMS.SMSViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Notificaciones.NotificacionesViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Otros.FirmaIRPFViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Otros.FirmaIBANViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Otros.FirmaCambioIRPFViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Firma.FirmaDocsViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Firma.ActFirmaDocsViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Firma.ActSubFirmaDocsViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Firma.RecMedicoViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Solicitudes.SolicitudesVacacionesViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Solicitudes.ActSolicitudesVacacionesViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Solicitudes.ActAutorizarSolicitudesVacacionesViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Videos.VideosViewModel>();
            // Written without a namespace prefix, so this binds to whichever MainPageViewModel
            // type is in scope from EvvoVan.Helpers.
            mauiAppBuilder.Services.AddTransient<MainPageViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Otros.ConexionPageViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Otros.EmbeddedViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Otros.RedirectViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Otros.FirmaViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Otros.ConfirmaPINViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Produccion.SeleccionaCentroViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.Produccion.PartesProduccionViewModel>();
            mauiAppBuilder.Services.AddTransient<ViewModels.RegistroHoras.PresValidacionPresenciasViewModel>();

            /// Services
            mauiAppBuilder.Services.AddSingleton<Services.Settings.ISettingsService, Services.Settings.SettingsService>();
            // Settings and navigation are singletons: each is one instance for the app's lifetime,
            // shared by every page and view model that asks for the interface.
            mauiAppBuilder.Services.AddSingleton<Services.Navigation.INavigationService, Services.Navigation.MauiNavigationService>();

            // Each data interface maps to one shared implementation, so any data these objects
            // keep lives as long as the app and is seen by every consumer.
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataCalendario, Services.Data.DataCalendario>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataContactar, Services.Data.DataContactar>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataDocumentos, Services.Data.DataDocumentos>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataLogin, Services.Data.DataLogin>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataMisDatos, Services.Data.DataMisDatos>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataNotificaciones, Services.Data.DataNotificaciones>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataOfertas, Services.Data.DataOfertas>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataPresencias, Services.Data.DataPresencias>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataRegister, Services.Data.DataRegister>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataSMS, Services.Data.DataSMS>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataSolicitudesVacaciones, Services.Data.DataSolicitudesVacaciones>();
            // ILocSettings is the one service here whose implementation comes from the Platforms
            // namespace and not from Services.Data.
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.ILocSettings, Platforms.LocSettings>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataVideos, Services.Data.DataVideos>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataFirma, Services.Data.DataFirma>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataRedirect, Services.Data.DataRedirect>();
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataParamWeb, Services.Data.DataParamWeb>();
            // Last registration. Nothing in this method reads the container, so adding further
            // services only needs to happen before the builder is built.
            mauiAppBuilder.Services.AddSingleton<Services.Interfaces.IDataProduccion, Services.Data.DataProduccion>();
        }

        /// <summary>
        /// This is the only descriptor whose route is the bare type name, MainPage, with no Views_
        /// prefix. It is not passed to RegisterRoute in this method, and NavegarMenuMovil uses it
        /// for index 0.
        /// </summary>
        public static CustomRoute PageMain = new()
        {
            PageType = typeof(MainPage),
            PageRoute = nameof(MainPage),
            PageIcon = "home_primary.png",
            PageTitle = "Inicio"
        };
        /// <summary>
        /// The route is Views_ConexionPage, with no folder segment between Views and the type name.
        /// Icon and title are the same as PageMain's.
        /// </summary>
        public static CustomRoute PageConexion = new()
        {
            PageType = typeof(Views.Otros.ConexionPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Otros.ConexionPage)}",
            PageIcon = "home_primary.png",
            PageTitle = "Inicio"
        };
        /// <summary>
        /// The usual route pattern is Views_{folder}_{type}, with each part taken from nameof,
        /// which yields only the last identifier; for example, nameof(Views.Configuracion) is
        /// Configuracion. Renaming a page class or folder changes the route string with it, so any
        /// literal copy of the old string would stop matching.
        /// </summary>
        public static CustomRoute PageConfiguracion = new()
        {
            PageType = typeof(Views.Configuracion.ConfiguracionPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Configuracion)}_{nameof(Views.Configuracion.ConfiguracionPage)}",
            PageIcon = "user_primary.png",
            PageTitle = "Preferencias"
        };
        /// <summary>
        /// The route is Views_Otros_EmbeddedPage. It is not registered as a Shell route in
        /// RegistrarRutas.
        /// </summary>
        public static CustomRoute PageEmbedded = new()
        {
            PageType = typeof(Views.Otros.EmbeddedPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Otros)}_{nameof(Views.Otros.EmbeddedPage)}",
            PageIcon = "descend_primary.png",
            PageTitle = "Otros módulos"
        };
        /// <summary>
        /// The title is set explicitly to an empty string, unlike descriptors that leave PageTitle
        /// out and keep CustomRoute's default.
        /// </summary>
        public static CustomRoute PageActEmbedded = new()
        {
            PageType = typeof(Views.Otros.ActEmbeddedPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Otros)}_{nameof(Views.Otros.ActEmbeddedPage)}",
            PageIcon = "descend_primary.png",
            PageTitle = ""
        };

        /// <summary>
        /// The route is Views_Datos_MisDatosPage. NavegarMenuMovil uses it for index 1.
        /// </summary>
        public static CustomRoute PageDatos = new()
        {
            PageType = typeof(Views.Datos.MisDatosPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.MisDatosPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Mi Perfil"
        };
        /// <summary>
        /// The route is Views_Datos_ActMisDatosPage. It is registered in RegistrarRutas together
        /// with ActMisDatosPage.
        /// </summary>
        public static CustomRoute PageActDatos = new()
        {
            PageType = typeof(Views.Datos.ActMisDatosPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.ActMisDatosPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Mis datos generales"
        };
        /// <summary>
        /// The route is Views_Datos_ActCurriculumPage, with the same icon as the other Datos pages.
        /// </summary>
        public static CustomRoute PageActCurriculum = new()
        {
            PageType = typeof(Views.Datos.ActCurriculumPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.ActCurriculumPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Mi Currículum"
        };
        /// <summary>
        /// The route is Views_Datos_ActClasificacionPage. This is the only Datos descriptor with
        /// misofertas.png as its icon.
        /// </summary>
        public static CustomRoute PageActClasificacion = new()
        {
            PageType = typeof(Views.Datos.ActClasificacionPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.ActClasificacionPage)}",
            PageIcon = "misofertas.png",
            PageTitle = "Clasificación"
        };
        /// <summary>
        /// The list page and the editing page that follows share the title Estudios and differ only
        /// in type and route.
        /// </summary>
        public static CustomRoute PageEstudios = new()
        {
            PageType = typeof(Views.Datos.EstudiosPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.EstudiosPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Estudios"
        };
        public static CustomRoute PageActEstudios = new()
        {
            PageType = typeof(Views.Datos.ActEstudiosPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.ActEstudiosPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Estudios"
        };
        /// <summary>
        /// Idiomas and its editing page share one title. The routes are Views_Datos_IdiomasPage and
        /// Views_Datos_ActIdiomasPage.
        /// </summary>
        public static CustomRoute PageIdiomas = new()
        {
            PageType = typeof(Views.Datos.IdiomasPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.IdiomasPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Idiomas"
        };
        public static CustomRoute PageActIdiomas = new()
        {
            PageType = typeof(Views.Datos.ActIdiomasPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.ActIdiomasPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Idiomas"
        };
        /// <summary>
        /// Experiencia and its editing page share one title. The routes are
        /// Views_Datos_ExperienciaPage and Views_Datos_ActExperienciaPage.
        /// </summary>
        public static CustomRoute PageExperiencia = new()
        {
            PageType = typeof(Views.Datos.ExperienciaPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.ExperienciaPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Experiencia"
        };
        public static CustomRoute PageActExperiencia = new()
        {
            PageType = typeof(Views.Datos.ActExperienciaPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.ActExperienciaPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Experiencia"
        };
        /// <summary>
        /// The route is Views_Datos_VestuarioPage.
        /// </summary>
        public static CustomRoute PageVestuario = new()
        {
            PageType = typeof(Views.Datos.VestuarioPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.VestuarioPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Vestuario"
        };
        /// <summary>
        /// The route is Views_Datos_DatosIRPFPage. Its title is the same as PageFirmaIRPF's,
        /// although the type is different.
        /// </summary>
        public static CustomRoute PageDatosIRPF = new()
        {
            PageType = typeof(Views.Datos.DatosIRPFPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.DatosIRPFPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Datos para IRPF"
        };
        /// <summary>
        /// The route is Views_Datos_ActDescendiente, taken from a type name without a Page suffix.
        /// </summary>
        public static CustomRoute PageActDescendiente = new()
        {
            PageType = typeof(Views.Datos.ActDescendiente),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.ActDescendiente)}",
            PageIcon = "register_primary.png",
            PageTitle = "Descendiente"
        };
        public static CustomRoute PageActAscendiente = new()
        {
            PageType = typeof(Views.Datos.ActAscendiente),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.ActAscendiente)}",
            PageIcon = "register_primary.png",
            PageTitle = "Ascendiente"
        };
        /// <summary>
        /// The type lives in Views.Otros, but the middle segment comes from nameof(Views.Datos), so
        /// the route is Views_Datos_NuevoCertificadoPage. Navigation should use
        /// PageNuevoCertificado.PageRoute rather than rebuild the string from the type's namespace.
        /// </summary>
        public static CustomRoute PageNuevoCertificado = new()
        {
            PageType = typeof(Views.Otros.NuevoCertificadoPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Otros.NuevoCertificadoPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Nuevo Certificado de Firma Digital"
        };
        /// <summary>
        /// The same middle segment is used here, so the route is Views_Datos_SeleccionaContratoPage
        /// for a type in Views.Otros.
        /// </summary>
        public static CustomRoute PageSeleccionaContrato = new()
        {
            PageType = typeof(Views.Otros.SeleccionaContratoPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Otros.SeleccionaContratoPage)}",
            PageIcon = "register_primary.png",
            PageTitle = "Seleccionar Contrato"
        };

        /// <summary>
        /// The route is Views_Documentos_DocumentosPage. It is not registered as a Shell route in
        /// RegistrarRutas.
        /// </summary>
        public static CustomRoute PageDocumentos = new()
        {
            PageType = typeof(Views.Documentos.DocumentosPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Documentos)}_{nameof(Views.Documentos.DocumentosPage)}",
            PageIcon = "docs_primary.png",
            PageTitle = "Documentos"
        };
        /// <summary>
        /// This descriptor feeds two routes in RegistrarRutas: its own PageRoute, and the same
        /// string with _1 appended.
        /// </summary>
        public static CustomRoute PageActDocumentos = new()
        {
            PageType = typeof(Views.Documentos.ActDocumentosPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Documentos)}_{nameof(Views.Documentos.ActDocumentosPage)}",
            PageIcon = "docs_primary.png",
            PageTitle = "Documentos"
        };
        public static CustomRoute PageActSubDocumentos = new()
        {
            PageType = typeof(Views.Documentos.ActSubDocumentosPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Documentos)}_{nameof(Views.Documentos.ActSubDocumentosPage)}",
            PageIcon = "docs_primary.png",
            PageTitle = "Nuevo documento"
        };

        /// <summary>
        /// The route is Views_Inicio_SplashPage. Only the page type, not this route, is registered
        /// in RegistrarRutas.
        /// </summary>
        public static CustomRoute PageSplash = new()
        {
            PageType = typeof(Views.Inicio.SplashPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Inicio)}_{nameof(Views.Inicio.SplashPage)}",
            PageIcon = "home_primary.png",
            PageTitle = "Inicio de sesión"
        };
        /// <summary>
        /// The route is Views_Login_LoginPage.
        /// </summary>
        public static CustomRoute PageLogin = new()
        {
            PageType = typeof(Views.Login.LoginPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Login)}_{nameof(Views.Login.LoginPage)}",
            PageIcon = "user_primary.png",
            PageTitle = "Login"
        };

        /// <summary>
        /// The chat page (title Chat) and the list page below (title Chats) share an icon and
        /// differ only in type, route and title.
        /// </summary>
        public static CustomRoute PageChatNotificaciones = new()
        {
            PageType = typeof(Views.Notificaciones.NotificacionesChatPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Notificaciones)}_{nameof(Views.Notificaciones.NotificacionesChatPage)}",
            PageIcon = "notification_primary.png",
            PageTitle = "Chat"
        };
        public static CustomRoute PageNotificaciones = new()
        {
            PageType = typeof(Views.Notificaciones.NotificacionesPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Notificaciones)}_{nameof(Views.Notificaciones.NotificacionesPage)}",
            PageIcon = "notification_primary.png",
            PageTitle = "Chats"
        };
        /// <summary>
        /// The route is Views_Ofertas_OfertasEmpleoPage. NavegarMenuMovil uses it for index 3.
        /// </summary>
        public static CustomRoute PageOfertas = new()
        {
            PageType = typeof(Views.Ofertas.OfertasEmpleoPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Ofertas)}_{nameof(Views.Ofertas.OfertasEmpleoPage)}",
            PageIcon = "ofertas_primary.png",
            PageTitle = "Ofertas de Empleo"
        };

        /// <summary>
        /// The route is Views_Firma_FirmaDocsPage. NavegarMenuMovil uses it for index 2.
        /// </summary>
        public static CustomRoute PageFirmaDocs = new()
        {
            PageType = typeof(Views.Firma.FirmaDocsPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Firma)}_{nameof(Views.Firma.FirmaDocsPage)}",
            PageIcon = "firma_primary.png",
            PageTitle = "Firma de Documentos"
        };
        public static CustomRoute PageActFirmaDocs = new()
        {
            PageType = typeof(Views.Firma.ActFirmaDocsPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Firma)}_{nameof(Views.Firma.ActFirmaDocsPage)}",
            PageIcon = "firma_primary.png",
            PageTitle = "Relación de documentos"
        };
        public static CustomRoute PageActSubFirmaDocs = new()
        {
            PageType = typeof(Views.Firma.ActSubFirmaDocsPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Firma)}_{nameof(Views.Firma.ActSubFirmaDocsPage)}",
            PageIcon = "firma_primary.png",
            PageTitle = "Detalle del documento"
        };
        public static CustomRoute PageRecMedico = new()
        {
            PageType = typeof(Views.Firma.RecMedicoPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Firma)}_{nameof(Views.Firma.RecMedicoPage)}",
            PageIcon = "firma_primary.png",
            PageTitle = "Reconocimiento médico"
        };
        /// <summary>
        /// The route is Views_Otros_FirmaIRPF, built from a type name without a Page suffix.
        /// </summary>
        public static CustomRoute PageFirmaIRPF = new()
        {
            PageType = typeof(Views.Otros.FirmaIRPF),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Otros)}_{nameof(Views.Otros.FirmaIRPF)}",
            PageIcon = "firma_primary.png",
            PageTitle = "Datos para IRPF"
        };
        public static CustomRoute PageFirmaIBAN = new()
        {
            PageType = typeof(Views.Otros.FirmaIBANPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Otros)}_{nameof(Views.Otros.FirmaIBANPage)}",
            PageIcon = "firma_primary.png",
            PageTitle = "Confirmar IBAN"
        };
        public static CustomRoute PageFirmaCambioIRPF = new()
        {
            PageType = typeof(Views.Otros.FirmaCambioIRPFPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Otros)}_{nameof(Views.Otros.FirmaCambioIRPFPage)}",
            PageIcon = "firma_primary.png",
            PageTitle = "Confirmar Cambio de IRPF"
        };
        /// <summary>
        /// No PageTitle is set, so it keeps CustomRoute's default.
        /// </summary>
        public static CustomRoute PageRegister = new()
        {
            PageType = typeof(Views.Register.RegisterPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Register)}_{nameof(Views.Register.RegisterPage)}",
            PageIcon = "register_primary.png"
        };
        /// <summary>
        /// Only type and route are set. Icon and title keep CustomRoute's defaults, and the same
        /// holds for PageRegister3.
        /// </summary>
        public static CustomRoute PageRegister2 = new()
        {
            PageType = typeof(Views.Register.RegisterPage2),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Register)}_{nameof(Views.Register.RegisterPage2)}",
        };
        public static CustomRoute PageRegister3 = new()
        {
            PageType = typeof(Views.Register.RegisterPage3),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Register)}_{nameof(Views.Register.RegisterPage3)}",
        };

        /// <summary>
        /// The route is Views_RegistroHoras_RegistroHorasPage. It is not registered as a Shell
        /// route in RegistrarRutas.
        /// </summary>
        public static CustomRoute PageRegistroHoras = new()
        {
            PageType = typeof(Views.RegistroHoras.RegistroHorasPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.RegistroHoras)}_{nameof(Views.RegistroHoras.RegistroHorasPage)}",
            PageIcon = "fichaje_primary.png",
            PageTitle = "Registro de Horas"
        };
        public static CustomRoute PageCapturaSeleccione = new()
        {
            PageType = typeof(Views.RegistroHoras.CapturaSeleccionePage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.RegistroHoras)}_{nameof(Views.RegistroHoras.CapturaSeleccionePage)}",
            PageIcon = "fichaje_primary.png",
            PageTitle = "Selección de centro de trabajo"
        };
        public static CustomRoute PageCapturaMarcaje = new()
        {
            PageType = typeof(Views.RegistroHoras.CapturaMarcajePage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.RegistroHoras)}_{nameof(Views.RegistroHoras.CapturaMarcajePage)}",
            PageIcon = "fichaje_primary.png",
            PageTitle = "Captura de Marcajes"
        };
        /// <summary>
        /// The type is CapturaPresenciaPage but the title is Partes. The route still follows the
        /// type name: Views_RegistroHoras_CapturaPresenciaPage.
        /// </summary>
        public static CustomRoute PageCapturaPresencia = new()
        {
            PageType = typeof(Views.RegistroHoras.CapturaPresenciaPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.RegistroHoras)}_{nameof(Views.RegistroHoras.CapturaPresenciaPage)}",
            PageIcon = "fichaje_primary.png",
            PageTitle = "Partes"
        };
        public static CustomRoute PageCapturaParte = new()
        {
            PageType = typeof(Views.RegistroHoras.CapturaPartePage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.RegistroHoras)}_{nameof(Views.RegistroHoras.CapturaPartePage)}",
            PageIcon = "fichaje_primary.png",
            PageTitle = "Partes por concepto"
        };
        public static CustomRoute PagePresConsultaPartes = new()
        {
            PageType = typeof(Views.RegistroHoras.PresConsultaPartesPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.RegistroHoras)}_{nameof(Views.RegistroHoras.PresConsultaPartesPage)}",
            PageIcon = "fichaje_primary.png",
            PageTitle = "Consulta de Partes"
        };
        public static CustomRoute PagePresConsultaMarcajes = new()
        {
            PageType = typeof(Views.RegistroHoras.PresConsultaMarcajesPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.RegistroHoras)}_{nameof(Views.RegistroHoras.PresConsultaMarcajesPage)}",
            PageIcon = "fichaje_primary.png",
            PageTitle = "Consulta de Marcajes"
        };
        /// <summary>
        /// This is the only descriptor here whose icon is a _secondary file.
        /// </summary>
        public static CustomRoute PagePresValidacionPresencias = new()
        {
            PageType = typeof(Views.RegistroHoras.PresValidacionPresenciasPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.RegistroHoras)}_{nameof(Views.RegistroHoras.PresValidacionPresenciasPage)}",
            PageIcon = "valida_presencias_secondary.png",
            PageTitle = "Validación de Presencias"
        };

        public static CustomRoute PageSeleccionaCentro = new()
        {
            PageType = typeof(Views.Produccion.SeleccionaCentroPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Produccion)}_{nameof(Views.Produccion.SeleccionaCentroPage)}",
            PageIcon = "cuadrantes_primary.png",
            PageTitle = "Seleccionar centro de cliente"
        };
        /// <summary>
        /// PageIcon is listed before PageRoute here. Object initializers assign by name, so the
        /// order has no effect.
        /// </summary>
        public static CustomRoute PageProduccion = new()
        {
            PageType = typeof(Views.Produccion.ProduccionPage),
            PageIcon = "cuadrantes_primary.png",
            PageRoute = $"{nameof(Views)}_{nameof(Views.Produccion)}_{nameof(Views.Produccion.ProduccionPage)}",
            PageTitle = "Producción"
        };
        public static CustomRoute PagePartesProduccion = new()
        {
            PageType = typeof(Views.Produccion.PartesProduccionPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Produccion)}_{nameof(Views.Produccion.PartesProduccionPage)}",
            PageIcon = "cuadrantes_primary.png",
            PageTitle = "Partes de Producción"
        };

        /// <summary>
        /// The two request list descriptors share icon and title and differ only in type and route.
        /// </summary>
        public static CustomRoute PageSolicitudes = new()
        {
            PageType = typeof(Views.Solicitudes.SolicitudesPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Solicitudes)}_{nameof(Views.Solicitudes.SolicitudesPage)}",
            PageIcon = "solicitudes_primary_1.png",
            PageTitle = "Solicitudes"
        };
        public static CustomRoute PageSolicitudesGlobal = new()
        {
            PageType = typeof(Views.Solicitudes.SolicitudesGlobalPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Solicitudes)}_{nameof(Views.Solicitudes.SolicitudesGlobalPage)}",
            PageIcon = "solicitudes_primary_1.png",
            PageTitle = "Solicitudes"
        };
        public static CustomRoute PageAutorizarSolicitudes = new()
        {
            PageType = typeof(Views.Solicitudes.AutorizarSolicitudesPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Solicitudes)}_{nameof(Views.Solicitudes.AutorizarSolicitudesPage)}",
            PageIcon = "solicitudes_primary_1.png",
            PageTitle = "Autorizaciones"
        };
        public static CustomRoute PageActSolicitudes = new()
        {
            PageType = typeof(Views.Solicitudes.ActSolicitudesPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Solicitudes)}_{nameof(Views.Solicitudes.ActSolicitudesPage)}",
            PageIcon = "solicitudes_primary_1.png",
            PageTitle = "Solicitud"
        };
        public static CustomRoute PageActAutorizarSolicitudes = new()
        {
            PageType = typeof(Views.Solicitudes.ActAutorizarSolicitudesPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Solicitudes)}_{nameof(Views.Solicitudes.ActAutorizarSolicitudesPage)}",
            PageIcon = "solicitudes_primary_1.png",
            PageTitle = "Solicitud"
        };

        /// <summary>
        /// Filed under Views.Datos, so the route is Views_Datos_CalendarioPage. Its icon is
        /// solicitudes_primary.png, without the _1 used by the request pages.
        /// </summary>
        public static CustomRoute PageCalendario = new()
        {
            PageType = typeof(Views.Datos.CalendarioPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Datos)}_{nameof(Views.Datos.CalendarioPage)}",
            PageIcon = "solicitudes_primary.png",
            PageTitle = "Mi Calendario Laboral"
        };
        public static CustomRoute PageContactar = new()
        {
            PageType = typeof(Views.Configuracion.ContactarPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Configuracion)}_{nameof(Views.Configuracion.ContactarPage)}",
            PageIcon = "contactar_primary.png",
            PageTitle = "Contactar"
        };
        /// <summary>
        /// No PageIcon is set, so it keeps CustomRoute's default.
        /// </summary>
        public static CustomRoute PageCerrarSesion = new()
        {
            PageType = typeof(Views.Configuracion.CerrarSesionPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Configuracion)}_{nameof(Views.Configuracion.CerrarSesionPage)}",
            PageTitle = "Cierre de sesión"
        };
        public static CustomRoute PageVideos = new()
        {
            PageType = typeof(Views.Videos.VideosPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Videos)}_{nameof(Views.Videos.VideosPage)}",
            PageIcon = "videoplaylist.png",
            PageTitle = "Vídeos"
        };
        /// <summary>
        /// Only type and route are set. The same holds for PageRedirect below.
        /// </summary>
        public static CustomRoute PageCambiaContra = new()
        {
            PageType = typeof(Views.Login.CambiaContraPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Login)}_{nameof(Views.Login.CambiaContraPage)}"
        };
        public static CustomRoute PageRedirect = new()
        {
            PageType = typeof(Views.Otros.RedirectPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Otros)}_{nameof(Views.Otros.RedirectPage)}"
        };
        /// <summary>
        /// A title but no icon. The route is Views_Otros_FirmaPage.
        /// </summary>
        public static CustomRoute PageFirma = new()
        {
            PageType = typeof(Views.Otros.FirmaPage),
            PageTitle = "Firma de Documentos",
            PageRoute = $"{nameof(Views)}_{nameof(Views.Otros)}_{nameof(Views.Otros.FirmaPage)}"
        };
        /// <summary>
        /// A title but no icon. The route is Views_Otros_ConfirmaPINPage.
        /// </summary>
        public static CustomRoute PageConfirmaPIN = new()
        {
            PageType = typeof(Views.Otros.ConfirmaPINPage),
            PageRoute = $"{nameof(Views)}_{nameof(Views.Otros)}_{nameof(Views.Otros.ConfirmaPINPage)}",
            PageTitle = "Claves de Firma"
        };

        /// <summary>
        /// Handles a tap on a mobile menu entry by index. Index 4 opens the flyout, and indexes 3
        /// down to 0 navigate to Ofertas, FirmaDocs, Datos and Main. Any other value, such as 5 or
        /// -1, matches no case and does nothing.
        /// </summary>
        public static void NavegarMenuMovil(int index)
        {
            // Every branch goes through App.miMainPage. If that is null, the
            // NullReferenceException is swallowed by the empty catch and the tap has no visible
            // effect.
            try
            {
                switch (index)
                {
                    // Index 4 does not navigate. It sets FlyoutIsPresented so the flyout menu is
                    // shown over the current page.
                    case 4: App.miMainPage.FlyoutIsPresented = true; break;
                    // NavigateToAsync is called without await, so this method returns before
                    // navigation completes. The catch only sees exceptions thrown before the call
                    // returns, not failures raised later inside the navigation. The null and two
                    // false arguments are passed as they are to the navigation service.
                    case 3: App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageOfertas.PageRoute, null, false, false); break;
                    case 2: App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageFirmaDocs.PageRoute, null, false, false); break;
                    // The route used for index 1 is Views_Datos_MisDatosPage.
                    case 1: App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageDatos.PageRoute, null, false, false); break;
                    // Index 0 navigates to MainPage, the only route in this class without the
                    // Views_ prefix.
                    case 0: App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageMain.PageRoute, null, false, false); break;
                }
            }
            catch (Exception) { }
        }
    }
}
