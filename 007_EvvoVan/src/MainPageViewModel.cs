/*
 * Drives the home screen after login by deciding which shortcuts, notices and status texts are
 * visible and what they show. When a login is in progress, InicioSesion checks connectivity,
 * resubmits the stored user through LoginViewModel and refreshes the user menu. CargaDatos then
 * fills the observable properties, redirects to the starting page and calls back into the view
 * through UpdateMapa and UpdateMenuInferior, and Reconectar runs both in that order. The methods
 * share bIniciaSessionPorPrimeraVez, IsBusy and flags on App.miMainPage. On a fresh session or
 * after a connection change CargaDatos reads the login response, otherwise the values kept in
 * SettingsService, and its finally block resets those flags.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using EvvoVan.ViewModels.Login;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace EvvoVan;

public partial class MainPageViewModel : ViewModelBase
{
    #region "CONSTRUCTOR"
    /// <summary>
    /// Data services resolved from the application's service provider in the constructor;
    /// CargaDatos uses DataPresencias and DataFirma to fetch values that are not already in the
    /// login response.
    /// </summary>
    private IDataOfertas DataOfertas;
    private IDataCalendario DataCalendario;
    private IDataPresencias DataPresencias;
    private IDataFirma DataFirma;

    /// <summary>
    /// Built directly with a new DataLogin rather than resolved from the container; InicioSesion
    /// uses it to resubmit the stored user.
    /// </summary>
    private LoginViewModel LoginViewModel;

    /// <summary>
    /// Set by InicioSesion when a login is in progress and cleared in the finally block of
    /// CargaDatos, so only the CargaDatos run that follows a login reads from App.miMainPage.Login
    /// instead of SettingsService.
    /// </summary>
    private bool bIniciaSessionPorPrimeraVez;

    /// <summary>
    /// True only when CargaDatos finds a login object with a non-empty access token; false when
    /// either is missing.
    /// </summary>
    public bool LoginCorrecto;

    public MainPageViewModel()
    {
        try
        {
            //Recoge los datos de la clase
            DataOfertas = MauiProgram.Services.GetService<IDataOfertas>();
            // GetService returns null when a service is not registered, so a later call on that
            // field would fail inside CargaDatos's try block.
            DataCalendario = MauiProgram.Services.GetService<IDataCalendario>();
            DataPresencias = MauiProgram.Services.GetService<IDataPresencias>();
            DataFirma = MauiProgram.Services.GetService<IDataFirma>();

            //Declara el LoginViewModel
            LoginViewModel = new LoginViewModel(new DataLogin());

            //Particularidad: se carga según el patrón indicado en la configuración
            var SettingsApp = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();
            // The particularity is matched case-sensitively against "ELNETEC"; any other value,
            // or a missing one, disables it.
            if (SettingsApp.Particularidades == "ELNETEC")
            {
                // The generated EsElneTec property is assigned rather than the field, so bound
                // views are notified of the change.
                EsElneTec = true;
            }
            else
            {
                EsElneTec = false;
            }
        }
        catch (Exception ex)
        {
        }
        
    }
    #endregion

    #region "PARTICULARIDADES"

    /// <summary>
    /// The toolkit generates a public property with an upper-case first letter and change
    /// notification for each of these fields; the methods assign those properties (MapaOfertas,
    /// HayOfertas, etc.) so the bound view updates.
    /// </summary>
    [ObservableProperty]
    public MapaOfertas mapaOfertas;

    [ObservableProperty]
    public bool hayConsultarInternet = true;

    [ObservableProperty]
    public string mensajeCarga = "Un segundo, actualizando datos";

    [ObservableProperty]
    public bool hayCalendario;

    [ObservableProperty]
    public string fechaHoy;

    [ObservableProperty]
    public string direccionHoy;

    [ObservableProperty]
    public bool hayNotificacionesPendientes;

    [ObservableProperty]
    public bool hayAccesosDirectos;

    [ObservableProperty]
    public bool hayDocumentosPendientesFirma;

    [ObservableProperty]
    public bool hayPresenciasPendientesValidacion;

    [ObservableProperty]
    public bool hayRegistroHoras;

    [ObservableProperty]
    public bool hayFirma;

    [ObservableProperty]
    public bool hayValidaPresencias;

    [ObservableProperty]
    public bool hayOfertas;

    [ObservableProperty]
    public bool hayAccionesRapidas;

    [ObservableProperty]
    public bool hayDocumentos;

    [ObservableProperty]
    public bool hayFichajes;

    [ObservableProperty]
    public bool hayPartes;

    [ObservableProperty]
    public bool mostrarTextoRegistroHoras = false;

    [ObservableProperty]
    public bool mostrarTextoNoHayInternet = false;

    [ObservableProperty]
    public string textoRegistroHoras1;

    [ObservableProperty]
    public string textoRegistroHoras2;

    [ObservableProperty]
    public string textoRegistroHoras3;

    [ObservableProperty]
    public string tituloOfertas;

    [ObservableProperty]
    public bool esVisibleAccesoDirecto2 = true;

    [ObservableProperty]
    public bool esVisibleAccesoDirecto3 = true;

    [ObservableProperty]
    public string imagenAccesoDirecto2;

    [ObservableProperty]
    public string imagenAccesoDirecto3;

    [ObservableProperty]
    public string tituloAccesoDirecto2;

    [ObservableProperty]
    public string tituloAccesoDirecto3;

    //Particularidad: indica si se aplica la configuración particular del cliente en esta vista
    [ObservableProperty]
    public bool esElneTec;

    [ObservableProperty]
    public bool mostrarMapa;

    /// <summary>
    /// Callback set by the view; CargaDatos invokes it without a null check whenever offers are
    /// shown and the map is not suppressed by the particularity, so it must be assigned before that
    /// point.
    /// </summary>
    public Action UpdateMapa;

    /// <summary>
    /// Callback set by the view and invoked at the end of every CargaDatos run that has a valid
    /// token.
    /// </summary>
    public Action UpdateMenuInferior;
    #endregion

    #region "Métodos"
    public async Task InicioSesion()
    {
        FuncionesGlobales Funciones = new FuncionesGlobales();

        // A second call while a load is running returns at once; on the normal path IsBusy stays
        // true here and is cleared by the finally block of CargaDatos, which is why CargaDatos
        // must follow.
        if (this.IsBusy)
            return;

        IsBusy = true;

        try
        {
            //Si tenemos credenciales previas en el equipo, con sesión activa
            if (App.miMainPage.EnProcesoLogin)
            {
                // Paired with Oculta(false) in the finally block of CargaDatos, which runs whether
                // the load succeeds or not.
                App.miMainPage.Oculta(true);
                bIniciaSessionPorPrimeraVez = true;

                MensajeCarga = "Iniciando sesión...";

                //Comprueba si hay internet y la API es accesible; si no, muestra el aviso
                if (Funciones.AccesoAInternet() == false || await Funciones.APIAccesible() == false)
                {
                    MostrarTextoNoHayInternet = true;
                    IsBusy = false;
                    return;
                }

                //Particularidad: oculta los textos de no acceso a internet
                HayConsultarInternet = false;

                // The stored user is only resubmitted when the saved session is marked active;
                // otherwise the method continues with whatever login data is already held.
                if (App.miMainPage.SettingsService.SessionActiva)
                    await LoginViewModel.ExecuteSubmitCommand(App.miMainPage.SettingsService.Usuario, "");

                // The user menu is refreshed on the UI thread because this can run from a
                // background task; it is awaited, as its move to the main page must come before a
                // redirect of the load that follows.
                await App.miMainPage.Dispatcher.DispatchAsync(() => { App.miMainPage.ViewModel.RefrescarMenuUsuario(); });
                
                MensajeCarga = "¡Sesión iniciada correctamente!";

            }
            else
                HayConsultarInternet = false;
        }
        catch (Exception ex)
        {
            
        }
    }

    public async Task TEST()
    {
        try
        {
            // Opens the password change page through the main page's navigation service.
            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCambiaContra.PageRoute, null, false, true);
        }
        catch
        {

        }

    }

    public async Task CargaDatos()
    {
        string strTexto;
        FuncionesGlobales Funciones = new FuncionesGlobales();

        // Set without the guard used in InicioSesion, so this also runs after InicioSesion has
        // already set IsBusy.
        this.IsBusy = true;

        try
        {
            if (App.miMainPage.Login != null)
            {
                if (!string.IsNullOrEmpty(App.miMainPage.Login.TokenAcceso))
                {
                    MensajeCarga = "Revisando si tienes algo pendiente...";
                    // Each block below picks its source the same way: App.miMainPage.Login right
                    // after a login or a connection change, otherwise the cached SettingsService
                    // values.
                    LoginCorrecto = true;

                    //ACCESOS DIRECTOS DE CONSULTA SIEMPRE VISIBLES, DA IGUAL QUE USUARIO SEA TRABAJADOR O ADMIN
                    HayAccesosDirectos = true;

                    //Cuando ejecuta el inicio de sesión salta el cargar datos, por lo que hay que darle espera al Redirect
                    App.miMainPage.EsperaRedirect = true;

                    //Comprueba si hay notificaciones pendientes
                    if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                        HayNotificacionesPendientes = App.miMainPage.Login.HayNotificacionesPendientes;
                    else
                        HayNotificacionesPendientes = App.miMainPage.SettingsService.HayNotificacionesPendientes;

                    //Si hubiera de cambiar la contraseña porque ha caducado => Fuerza ir a cambiar la contraseña
                    if (App.miMainPage.SettingsService.SolicitarCambioContra == true)
                    {
                        // The redirects are ordered: a pending password change wins over
                        // everything else, then the page chosen by the login, then Redirect(true,
                        // "") for a load without a new login.
                        await Funciones.Redirect(false, "CAMBIOCONTRASEÑA");
                    }
                    //Sino va a la página calculada en el login
                    else if (bIniciaSessionPorPrimeraVez)
                        await Funciones.Redirect(false, App.miMainPage.Login.Redirect);
                    else
                        await Funciones.Redirect(true, "");

                    //Comprueba qué accesos directos tiene que habilitar según los TAGS del propio login del usuario
                    if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                        HayOfertas = !App.miMainPage.Login.EsTrabajador || App.miMainPage.Login.HayOfertas;
                    else
                        HayOfertas = !App.miMainPage.SettingsService.EsTrabajador || App.miMainPage.SettingsService.HayOfertas;
                    // Non-workers always get offers because of the negation above; for example an
                    // administrator with HayOfertas false still sees them, while a worker needs
                    // the offers tag.
                    if (HayOfertas == true)
                    {
                        //Particularidad: el administrador sí ve el mapa. El trabajador no lo verá
                        if ((EsElneTec == true && (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion) && App.miMainPage.Login.EsTrabajador == true) ||
                                (EsElneTec == true && App.miMainPage.SettingsService.EsTrabajador == true))
                        {
                            // With the particularity active, a worker (from the login on a fresh
                            // session, or from settings otherwise) gets no map, and UpdateMapa is
                            // not called.
                            MostrarMapa = false;
                        }
                        else
                        {
                            //Comprueba si tiene el mapa accesible
                            if (!App.miMainPage.SettingsService.MapaOfertas.StartsWith("KO"))
                            {
                                MostrarMapa = true;
                                // The cached map text is parsed as JSON only when it does not
                                // start with "KO"; the KO branch keeps the previous MapaOfertas
                                // value and still calls UpdateMapa.
                                MapaOfertas = Newtonsoft.Json.JsonConvert.DeserializeObject<MapaOfertas>(App.miMainPage.SettingsService.MapaOfertas);
                                //Invocamos Acción para Actualizar Mapa
                                UpdateMapa();
                            }
                            else
                            {
                                //Ponemos imagen por defecto y no pintamos mapa
                                MostrarMapa = true;
                                UpdateMapa();
                            }
                        }
                    }

                    if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                    {
                        // Punch records are offered only to workers whose tag allows them, and the
                        // last-record text visibility initially follows that flag.
                        HayFichajes = App.miMainPage.Login.EsTrabajador && App.miMainPage.Login.HayFichajes;
                        MostrarTextoRegistroHoras = HayFichajes;
                    }
                    else
                    {
                        //Si es trabajador y hay registro de horas
                        HayFichajes = App.miMainPage.SettingsService.EsTrabajador && App.miMainPage.SettingsService.HayFichajes;
                        MostrarTextoRegistroHoras = HayFichajes;

                    }
                    if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                        HayPartes = App.miMainPage.Login.EsTrabajador && App.miMainPage.Login.HayPartes;
                    else
                        HayPartes = App.miMainPage.SettingsService.EsTrabajador && App.miMainPage.SettingsService.HayPartes;
                    // The hours panel is shown when either punches or work reports are enabled.
                    HayRegistroHoras = (HayFichajes || HayPartes);

                    if (HayRegistroHoras == true)
                    {
                        //Muestra el cuadro por defecto, que primero estará vacío y luego se recupera el dato
                        MostrarTextoRegistroHoras = false;
                        // Placeholder shown until a parsed record replaces it; the text is hidden
                        // again and only made visible again by the punch branch below.
                        TextoRegistroHoras1 = "< Último registro no disponible >";

                        //Recupera el último registro del trabajador si no viene en el login
                        if (App.miMainPage.Login.TextoUltimoRegistro == null)
                            App.miMainPage.SettingsService.TextoUltimoRegistro = await DataPresencias.GetTextoRegistroHoras(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador, HayFichajes, HayPartes);

                        if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                        {
                            strTexto = App.miMainPage.Login.TextoUltimoRegistro ?? App.miMainPage.SettingsService.TextoUltimoRegistro;
                        }
                        else
                        {
                            strTexto = App.miMainPage.SettingsService.TextoUltimoRegistro;
                        }

                        // The text is treated as ';'-separated fields and is skipped when it
                        // equals the unavailable marker or starts with "KO". Field 2 equal to "E"
                        // reads as ENTRADA, any other value as SALIDA; fields 0 and 1 are joined
                        // with a space, and an empty field 4 becomes the no-location text.
                        if (HayFichajes == true && strTexto != "-- No disponible --" && strTexto.StartsWith("KO") == false)
                        {
                            MostrarTextoRegistroHoras = true;
                            TextoRegistroHoras1 = "Tu último registro es una: " + ((strTexto.Split(';')[2] == "E") ? "ENTRADA" : "SALIDA");
                            TextoRegistroHoras2 = strTexto.Split(';')[0] + " " + strTexto.Split(';')[1];
                            TextoRegistroHoras3 = ((string.IsNullOrWhiteSpace(strTexto.Split(';')[4]) == true) ? "< Ubicación no disponible >" : strTexto.Split(';')[4]);
                        }
                        else if (HayPartes == true && strTexto != "-- No disponible --" && strTexto.StartsWith("KO") == false)
                        {
                            // Field 0 is shown as the hours worked and parsed as a number only to
                            // choose singular or plural, so "1" gives "hora" and "7.5" gives
                            // "horas".
                            TextoRegistroHoras1 = "Hoy has trabajado: " + strTexto.Split(';')[0] + ((Convert.ToDouble(strTexto.Split(';')[0]) != 1) ? " horas" : " hora");
                        }
                    }

                    if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                        HayFirma = App.miMainPage.Login.EsTrabajador && App.miMainPage.Login.HayFirma;
                    else
                        HayFirma = App.miMainPage.SettingsService.EsTrabajador && App.miMainPage.SettingsService.HayFirma;

                    // Without the signing tag the pending flag is forced to false so an old value
                    // is not shown.
                    if (HayFirma == true)
                    {
                        //Comprueba si hay documentos pendientes de firma
                        if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                            HayDocumentosPendientesFirma = App.miMainPage.Login.HayDocumentosPendientesFirma;
                        else
                        {
                            // On a load without a new login the pending-signature state is fetched
                            // again and cached, unlike pending validations below, which reuse the
                            // cached value.
                            App.miMainPage.SettingsService.HayDocumentosPendientesFirma = await DataFirma.GetHayDocumentosPendientesFirma(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador);
                            HayDocumentosPendientesFirma = App.miMainPage.SettingsService.HayDocumentosPendientesFirma;
                        }
                    }
                    else
                        HayDocumentosPendientesFirma = false;

                    if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                        HayValidaPresencias = App.miMainPage.Login.EsTrabajador && App.miMainPage.Login.HayValidaPresencias;
                    else
                        HayValidaPresencias = App.miMainPage.SettingsService.EsTrabajador && App.miMainPage.SettingsService.HayValidaPresencias;

                    if (HayValidaPresencias == true)
                    {
                        //Comprueba si hay presencias pendientes por validar
                        if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                            HayPresenciasPendientesValidacion = App.miMainPage.Login.HayPresenciasPendientesValidacion;
                        else
                        {
                            HayPresenciasPendientesValidacion = App.miMainPage.SettingsService.HayPresenciasPendientesValidacion;
                        }
                    }
                    else
                        HayPresenciasPendientesValidacion = false;

                    //Comprueba si hay calendario publicado y prepara la carga de los datos
                    if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                        HayCalendario = App.miMainPage.Login.EsTrabajador && App.miMainPage.Login.HayCalendario;
                    else
                        HayCalendario = App.miMainPage.SettingsService.EsTrabajador && App.miMainPage.SettingsService.HayCalendario;
                    // The date uses the current culture's day and month names, and the first
                    // letter is upper-cased, so a lower-case day name such as "lunes" becomes
                    // "Lunes".
                    if (HayCalendario == true)
                    {
                        //Pinta la fecha actual
                        FechaHoy = DateTime.Now.ToString("dddd, dd 'de' MMMM 'de' yyyy");
                        FechaHoy = char.ToUpper(FechaHoy[0]) + FechaHoy.Substring(1);

                        //Pinta la dirección de HOY
                        if (!string.IsNullOrEmpty(App.miMainPage.Login.CalendarioLocalizacion))
                            DireccionHoy = App.miMainPage.Login.CalendarioLocalizacion;
                        else
                            HayCalendario = false;
                    }

                    // Particularidad: la opción de Documentos también se muestra si las particularidades del cliente lo indican

                    if (App.miMainPage.Login.EsTrabajador == true)
                        if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                            HayDocumentos = App.miMainPage.Login.HayDocumentos && (App.miMainPage.Login.HayDocumentosTrabajador || App.miMainPage.Login.Particularidades.ToUpper() == "IXRELIN");
                        else
                            HayDocumentos = App.miMainPage.SettingsService.HayDocumentos && (App.miMainPage.SettingsService.HayDocumentosTrabajador || App.miMainPage.SettingsService.Particularidades.ToUpper() == "IXRELIN");
                    else
                        HayDocumentos = false;

                    //Mostramos el texto de acciones
                    HayAccionesRapidas = (HayDocumentos == true || HayFichajes == true || HayPartes == true || HayFirma == true);

                    //Cambia el mensaje a ¡Todo listo!
                    MensajeCarga = "¡Todo listo!";

                    //Particularidad: título del acceso directo de ofertas
                    if (bIniciaSessionPorPrimeraVez || App.miMainPage.HuboCambioConexion)
                        if (!string.IsNullOrWhiteSpace(App.miMainPage.Login.NombreOfertas))
                        {
                            TituloOfertas = App.miMainPage.Login.NombreOfertas;
                        }
                        else
                            TituloOfertas = "Ofertas";
                    else if (bIniciaSessionPorPrimeraVez == false && App.miMainPage.HuboCambioConexion == false && string.IsNullOrWhiteSpace(App.miMainPage.SettingsService.NombreOfertas) == false)
                        TituloOfertas = App.miMainPage.SettingsService.NombreOfertas;
                    else
                        TituloOfertas = "Ofertas";

                    // Cleared on every successful load, so a notification-triggered open only
                    // affects the first load after it.
                    App.miMainPage.SettingsService.AbrirPorNotificacion = false;
                    UpdateMenuInferior();
                }
                else
                    LoginCorrecto = false;
            }
            else
                LoginCorrecto = false;
        }
        catch (Exception ex)
        {
            // Any exception during the load reveals the hidden content again; the finally block
            // then repeats this and resets the shared state.
            App.miMainPage.Oculta(false);
        }
        finally
        {
            // Resetting these flags makes the next load read from SettingsService and releases
            // EsperaRedirect, which was set before the redirects above.
            IsBusy = false;
            bIniciaSessionPorPrimeraVez = false;
            App.miMainPage.HuboCambioConexion = false;
            App.miMainPage.Oculta(false);
            App.miMainPage.EsperaRedirect = false;
        }
    }
    #endregion
    /// <summary>
    /// The toolkit generates a ReconectarCommand for binding from this method.
    /// </summary>
    [RelayCommand]
    public void Reconectar()
    {
        // The work runs on a background task that is not awaited, so the command returns
        // immediately. The order matters: InicioSesion may mark a fresh session that CargaDatos
        // then reads and clears.
        Task.Run(async () =>
        {
            //Comprueba si es necesario hacer el InicioSesion (es Reconectar) y vuelve a recoger los datos. Sino solo vuelve a recoger los datos
            await InicioSesion();
            await CargaDatos();
        });
    }

}
