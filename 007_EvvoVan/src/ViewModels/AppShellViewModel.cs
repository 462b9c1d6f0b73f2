/*
 * Builds the side menu's state from the login held by App.miMainPage: one visibility flag per menu
 * entry, a few entry labels, and the user's name, email and picture. RefrescarMenuUsuario is the
 * single entry point. It first hides the optional entries. If a login with an access token exists,
 * it turns entries back on from that login's flags; otherwise it sets a guest menu. While
 * App.miMainPage.EnProcesoLogin is set, it also moves the main page's current item and navigation
 * stack, then clears that flag.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EvvoVan.Helpers;
using EvvoVan.Services;
using EvvoVan.Views;


namespace EvvoVan.ViewModels;

public partial class AppShellViewModel : ObservableObject
{    
    /// <summary>
    /// The stream factory built in RefrescarMenuUsuario reads this field each time it runs, so a
    /// later refresh that replaces it also changes what an earlier factory yields.
    /// </summary>
    byte[] byteImagenCandidato;

    #region "Propiedades"

    [ObservableProperty]
    public string nombreUsuario;

    [ObservableProperty]
    public string correoUsuario;

    [ObservableProperty]
    public ImageSource imagenUsuario;

    /// <summary>
    /// Starts true, but RefrescarMenuUsuario sets it false and never back, so it only shows before
    /// the first refresh.
    /// </summary>
    [ObservableProperty]
    public bool esVisibleConexion = true;
    
    [ObservableProperty]
    public int indexSeleccionado;
    
    [ObservableProperty]
    public bool esVisibleMiPerfil;

    /// <summary>
    /// Starts true, then after each refresh depends on MuestraEmpresas for a logged-in user and is
    /// false for a guest.
    /// </summary>
    [ObservableProperty]
    public bool esVisibleCambiarEmpresa = true;

    [ObservableProperty]
    public bool esVisibleContactar;
    
    [ObservableProperty]
    public bool esVisibleNotificaciones;

    [ObservableProperty]
    public bool esVisibleOtrosModulos;

    [ObservableProperty]
    public bool esVisibleInicio = true;

    [ObservableProperty]
    public bool esVisibleOfertas;
    
    [ObservableProperty]
    public bool esVisibleFirma;
    
    [ObservableProperty]
    public bool esVisiblePresencias;
    
    [ObservableProperty]
    public bool esVisibleDocs;

    [ObservableProperty]
    public bool esVisibleCalendario;
    
    [ObservableProperty]
    public bool esVisiblePartesProduccion;
    
    [ObservableProperty]
    public bool esVisibleSolicitudes;

    [ObservableProperty]
    public bool esVisibleVideos;

    [ObservableProperty]
    public string nombreContactar = "Contacta";
    
    /// <summary>
    /// Starts as the embedded page's title, and a logged-in refresh may replace it from the
    /// settings' Particularidades.
    /// </summary>
    [ObservableProperty]
    public string nombreOtrosModulos = RoutesHelper.PageEmbedded.PageTitle;

    [ObservableProperty]
    public string nombreOfertas;

    #endregion    



    #region MENU

    /// <summary>
    /// Colección de vistas del menú
    /// </summary>
    [ObservableProperty]
    public ObservableCollection<ShellItem> listMenu;    

    public void RefrescarMenuUsuario()
    {
        // Resetting these first means a flag from an earlier login never survives; only the worker
        // branch turns them back on. The other entries are not reset here because every branch
        // assigns them.
        EsVisibleContactar = false;
        EsVisibleConexion = false;
        EsVisibleOtrosModulos = false;
        EsVisiblePresencias = false;
        EsVisibleDocs = false;
        EsVisibleCalendario = false;
        EsVisiblePartesProduccion = false;
        EsVisibleSolicitudes = false;
        EsVisibleVideos = false;
        EsVisibleFirma = false;

        try
        {
            // A login counts only when it exists and carries a non-empty TokenAcceso; anything
            // else takes the guest branch.
            if (App.miMainPage.Login != null && 
                !string.IsNullOrEmpty(App.miMainPage.Login.TokenAcceso))
            {
                EsVisibleMiPerfil = true;
                EsVisibleNotificaciones = true;

                if (!EsVisibleInicio)
                    EsVisibleInicio = true;                

                // The label falls back to "Contacta" whenever the login's NombreContactar is null
                // or empty.
                if (App.miMainPage.Login.HayContactar)
                {
                    EsVisibleContactar = true;
                    NombreContactar = "Contacta";

                    if(!string.IsNullOrEmpty(App.miMainPage.Login.NombreContactar))
                        NombreContactar = App.miMainPage.Login.NombreContactar;
                }

                // This comparison is exact, so only that upper-case settings value renames the
                // entry; any other value restores the embedded page title.
                if(App.miMainPage.SettingsService.Particularidades == "ZENVITO")
                    NombreOtrosModulos = "Zenvito Empleo";
                else
                    NombreOtrosModulos = RoutesHelper.PageEmbedded.PageTitle;

                // Only the exact value "S" shows the entry; null or any other string hides it.
                EsVisibleCambiarEmpresa = App.miMainPage.Login.MuestraEmpresas != null && App.miMainPage.Login.MuestraEmpresas == "S";
                NombreUsuario = App.miMainPage.Login.NombreCandidato;
                CorreoUsuario = App.miMainPage.Login.Usuario;

                // Both an empty value and "KO" mean no picture, so the gray placeholder is used.
                if (!string.IsNullOrEmpty(App.miMainPage.Login.ImagenCandidato) && App.miMainPage.Login.ImagenCandidato != "KO")
                {
                    // Decoding runs on a background task, so the method carries on before
                    // ImagenUsuario is set. Setting null first raises two change notifications.
                    Task.Run(() =>
                    {
                        byteImagenCandidato = Convert.FromBase64String(App.miMainPage.Login.ImagenCandidato);
                        ImagenUsuario = null;
                        ImagenUsuario = ImageSource.FromStream(() => new MemoryStream(byteImagenCandidato));
                    });
                }
                else
                    ImagenUsuario = "user_gray.png";

                // For workers, each optional entry mirrors one login flag; for example, HayFirma
                // false keeps the signature entry hidden.
                if (App.miMainPage.Login.EsTrabajador)
                {                    
                    EsVisibleNotificaciones = true;

                    // The Particularidades check upper-cases the login value, so "zenvito"
                    // matches here, while the settings check above is case-sensitive.
                    if (
                        App.miMainPage.Login.Particularidades.ToUpper() == "ZENVITO" ||
                        !string.IsNullOrWhiteSpace(App.miMainPage.Login.NombreOtrosModulos) ||
                        !string.IsNullOrWhiteSpace(App.miMainPage.Login.NombreOtrosModulos2))
                    {
                        // Any one of the three conditions is enough: the particularity match, or a
                        // non-blank first or second module name.
                        EsVisibleOtrosModulos = true;
                    }

                    // ELNETEC workers always see offers, whatever HayOfertas says.
                    EsVisibleOfertas = App.miMainPage.Login.HayOfertas || App.miMainPage.Login.Particularidades.ToUpper() == "ELNETEC";
                    EsVisibleFirma = App.miMainPage.Login.HayFirma;
                    EsVisiblePresencias = App.miMainPage.Login.HayPresencias;
                    EsVisibleDocs = App.miMainPage.Login.HayDocumentos;
                    EsVisibleCalendario = App.miMainPage.Login.HayCalendario;
                    EsVisiblePartesProduccion = App.miMainPage.Login.HayPartesProduccion;
                    EsVisibleSolicitudes = App.miMainPage.Login.HaySolicitudesNET4;
                    EsVisibleVideos = App.miMainPage.Login.HayVideosWeb; 
                }
                else
                {                    
                    // Non-workers always get the offers entry, and IndexSeleccionado is set to 1;
                    // the worker branch leaves that index unchanged.
                    EsVisibleNotificaciones = true;
                    EsVisibleInicio = true;
                    EsVisibleOfertas = true;
                    IndexSeleccionado = 1;
                }      
                
                // The label defaults to the offers page title and is replaced by a non-blank
                // NombreOfertas from the login.
                if(EsVisibleOfertas)
                {
                    NombreOfertas = RoutesHelper.PageOfertas.PageTitle;

                    if(!string.IsNullOrWhiteSpace(App.miMainPage.Login.NombreOfertas))
                        NombreOfertas = App.miMainPage.Login.NombreOfertas;
                }

                // During login the app moves to shell item 2 and pops the login page (on a change of
                // connection it may lie on item 2 itself). The pop is not awaited, so it runs
                // alongside the item change.
                if (App.miMainPage.EnProcesoLogin && (App.miMainPage.CurrentItem != App.miMainPage.Items[2] || App.miMainPage.HuboCambioConexion))
                {
                    App.miMainPage.NavigationService.PopAsync();
                    App.miMainPage.CurrentItem = App.miMainPage.Items[2];
                }
            }
            else
            {
                // Guests keep the offers entry visible, but under the main page's title, with
                // placeholder name, email and picture.
                if (EsVisibleInicio)
                    EsVisibleInicio = false;

                EsVisibleMiPerfil = false;
                EsVisibleCambiarEmpresa = false;
                EsVisibleNotificaciones = false;
                NombreOfertas = RoutesHelper.PageMain.PageTitle;
                EsVisibleOfertas = true;
                NombreUsuario = "Iniciar sesión";
                CorreoUsuario = "¡Accede a tu cuenta!";
                ImagenUsuario = "user_gray.png";

                if (App.miMainPage.EnProcesoLogin)
                {
                    // Only when the current item is Items[2] or Items[15] does it jump back to
                    // Items[0].
                    if (App.miMainPage.CurrentItem == App.miMainPage.Items[2] || App.miMainPage.CurrentItem == App.miMainPage.Items[15])
                    {

                        App.miMainPage.CurrentItem = App.miMainPage.Items[0];
                        // The top page is removed only when the stack holds more than one page, so
                        // the root page stays.
                        if (App.miMainPage.Navigation.NavigationStack.Count > 1)
                            App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 1]);
                    }
                }
            }

            // Clearing the flag after either branch limits the navigation steps above to the first
            // refresh after a login starts. An exception earlier in the try jumps to the catch and
            // skips this line, so the flag then stays set.
            if (App.miMainPage.EnProcesoLogin)
                App.miMainPage.EnProcesoLogin = false;
        }
        catch (Exception)
        {

        }
    }

    #endregion
}
