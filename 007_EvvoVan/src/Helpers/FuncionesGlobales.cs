using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using Microsoft.Extensions.Configuration;

namespace EvvoVan.Helpers
{
    /// <summary>
    /// Funciones comunes de la app: redirección obligatoria tras el login, parámetros web, token
    /// de notificaciones y acceso a la API (las que dependen de la sesión y de los servicios de la
    /// app); el resto, en FuncionesGlobales.Utilidades.cs.
    /// </summary>
    public partial class FuncionesGlobales
    {
        #region REDIRECCIÓN
        /// <summary>
        /// Lleva al paso obligatorio pendiente tras el login. Con bConsultar el paso se pregunta al
        /// servidor (GetRedirect); si no, se usa sRedirect (el del login o "CAMBIOCONTRASEÑA").
        /// Valores: "CAMBIOCONTRASEÑA", "RGPD", "FIRMADIGITAL", "COMPRUEBAIBAN", "DOCUMENTOS",
        /// "FIRMADOCS" e "IRPF"; vacío, "OK" o "KO-..." es que no queda nada pendiente. Mientras
        /// haya un paso pendiente SettingsService.Obligatorio queda a true y la página de ese paso
        /// no deja salir sin cerrar la sesión.
        /// </summary>
        public async Task Redirect(bool bConsultar, string sRedirect)
        {
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            var settings = App.miMainPage.SettingsService;

            try
            {
                if (bConsultar)
                {
                    IDataRedirect dataRedirect = MauiProgram.Services.GetService<IDataRedirect>();
                    sRedirect = await dataRedirect.GetRedirect(settings.BBDD.ToString(), settings.Empresa, settings.CodigoCandidato, settings.Trabajador);
                }

                sRedirect = (sRedirect ?? "").Trim().ToUpper();

                if (sRedirect == "" || sRedirect == "OK" || sRedirect.StartsWith("KO"))
                {
                    settings.Obligatorio = false;

                    // Sin pasos pendientes, la app abierta desde una notificación va a su chat.
                    if (settings.AbrirPorNotificacion)
                    {
                        routeParameters.Add("NOTIFICACION", true);
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageNotificaciones.PageRoute, routeParameters, false, false);
                    }
                    return;
                }

                settings.Obligatorio = true;
                settings.DejarSalirRedirectPage = false;

                switch (sRedirect)
                {
                    case "CAMBIOCONTRASEÑA":
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCambiaContra.PageRoute, null, false, true);
                        break;
                    case "RGPD":
                    case "FIRMADIGITAL":
                    case "COMPRUEBAIBAN":
                        routeParameters.Add("ID", sRedirect);
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageRedirect.PageRoute, routeParameters, true, false);
                        break;
                    case "DOCUMENTOS":
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActSubDocumentos.PageRoute, null, true, false);
                        break;
                    case "FIRMADOCS":
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageFirmaDocs.PageRoute, null, false, false);
                        break;
                    case "IRPF":
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageDatosIRPF.PageRoute, null, true, false);
                        break;
                    default:
                        // Un paso que la app no conoce no puede cumplirse: no se bloquea al usuario.
                        settings.Obligatorio = false;
                        break;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                App.miMainPage.EsperaRedirect = false;
            }
        }
        #endregion

        #region PARÁMETROS Y NOTIFICACIONES
        /// <summary>
        /// Lee un parámetro de la configuración web de la empresa por su clave (la sección solo
        /// dice a qué grupo pertenece: "TEXTOS", "APPSETTINGS"). Devuelve "" cuando el servidor no
        /// lo tiene o falla.
        /// </summary>
        public async Task<string> GetParamWebConfig(string BBDD, int Empresa, string sSeccion, string sClave)
        {
            try
            {
                IDataParamWeb dataParamWeb = MauiProgram.Services.GetService<IDataParamWeb>();
                string sValor = await dataParamWeb.GetParamWeb(BBDD, sClave, Empresa);

                if (string.IsNullOrWhiteSpace(sValor) || sValor.StartsWith("KO"))
                    return "";

                return sValor;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Da de alta en el servidor el token de notificaciones del dispositivo para el usuario de
        /// la sesión; sin token no hay nada que enviar.
        /// </summary>
        public async Task<string> EnvioTokenNotificacionesAsync()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(App.miMainPage.SettingsService.TokenNotificaciones))
                    return "KO";

                IDataNotificaciones dataNotificaciones = MauiProgram.Services.GetService<IDataNotificaciones>();
                return await dataNotificaciones.AddOrUpdateTokenDeviceAsync();
            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }
        #endregion

        #region API
        /// <summary>
        /// True cuando el servidor de la API (Settings:APIBackendUrl) responde; un error del propio
        /// servidor (5xx) o no obtener respuesta en 10 segundos cuenta como no accesible.
        /// </summary>
        public async Task<bool> APIAccesible()
        {
            try
            {
                AppSettings appSettings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();

                using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                using HttpResponseMessage response = await client.GetAsync(appSettings.APIBackendUrl + "/");

                return (int)response.StatusCode < 500;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

    }
}
