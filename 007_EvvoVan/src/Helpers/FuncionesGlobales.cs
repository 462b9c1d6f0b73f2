using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using Microsoft.Extensions.Configuration;

namespace EvvoVan.Helpers
{
    /// <summary>
    /// The app's common functions: the mandatory redirect after the log-in, web parameters, the
    /// notifications token and access to the API (those that depend on the session and the app's
    /// services); the rest are in FuncionesGlobales.Utilidades.cs.
    /// </summary>
    public partial class FuncionesGlobales
    {
        #region REDIRECCIÓN
        /// <summary>
        /// Goes to the mandatory step pending after the log-in. With bConsultar the step is asked of
        /// the server (GetRedirect); otherwise sRedirect is used (the log-in's or "CAMBIOCONTRASEÑA").
        /// Values: "CAMBIOCONTRASEÑA", "RGPD", "FIRMADIGITAL", "COMPRUEBAIBAN", "DOCUMENTOS",
        /// "FIRMADOCS" and "IRPF"; empty, "OK" or "KO-..." means nothing is pending. While a step
        /// is pending SettingsService.Obligatorio stays true and that step's page lets no one out
        /// without closing the session.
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

                    // With no steps pending, the app opened from a notification goes to its chat.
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
                        // A step the app does not know can't be done: the user is not blocked.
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
        /// Reads a parameter of the company's web configuration by its key (the section only says
        /// which group it belongs to: "TEXTOS", "APPSETTINGS"). Returns "" when the server does not
        /// have it or fails.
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
        /// Registers the device's notifications token on the server for the session's user; with no
        /// token there is nothing to send.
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
        /// True when the API server (Settings:APIBackendUrl) answers; an error of the server itself
        /// (5xx) or no answer within 10 seconds counts as not reachable.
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
