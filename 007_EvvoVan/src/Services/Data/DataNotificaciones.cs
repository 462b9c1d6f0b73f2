/*
 * Wraps calls to the backend's notification and dark-mode endpoints over one HttpClient whose base
 * address comes from the Settings section of the app configuration. The device registration posts
 * the login data as a JSON body and passes the push token, device id and platform in the query
 * string. The other calls send company and code as query parameters and read back a JSON-encoded
 * string. On failure callers get a string instead of an exception: "KO", or the exception text
 * when the registration throws.
 */
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Newtonsoft.Json;

namespace EvvoVan.Services.Data
{
    public class DataNotificaciones : IDataNotificaciones
    {
        private HttpClient client;

        public DataNotificaciones()
        {
            client = new HttpClient();

            AppSettings appSettings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();

            // The trailing slash makes relative paths such as "api/notificaciones/add" append to
            // the configured URL instead of replacing its last path segment.
            client.BaseAddress = new Uri(appSettings.APIBackendUrl + "/");
        }
               
        public async Task<string> AddOrUpdateTokenDeviceAsync()
        {
            DetallesDispositivo detallesDispositivo = new DetallesDispositivo();
            Login login = new Login();
            string sResp = "KO";
            try
            {
                string sToken = App.miMainPage.SettingsService.TokenNotificaciones;
                string sID = detallesDispositivo.GetDeviceID();
                string sSO = DeviceInfo.Platform.ToString();
                // PadLeft gives the database number at least three digits, so 7 is sent as "007"
                // while 123 is sent unchanged.
                login.BBDDLogin = App.miMainPage.SettingsService.BBDD.ToString().PadLeft(3, '0');
                login.EmpresaLogin = App.miMainPage.SettingsService.Empresa.ToString();
                login.Usuario = App.miMainPage.SettingsService.Usuario;
                login.Codigo = App.miMainPage.SettingsService.CodigoCandidato;

                var content = new StringContent(JsonConvert.SerializeObject(login), System.Text.Encoding.UTF8, "application/json");

                // Envio a la API POST JSON
                using HttpResponseMessage httpResponse = await client.PostAsync("api/notificaciones/add?token=" + sToken + "&id=" + sID + "&so=" + sSO, content);

                // A non-success status falls through to the final return with sResp still "KO";
                // only a success replaces it with the server's string.
                if (httpResponse.IsSuccessStatusCode)
                {
                    string json = await httpResponse.Content.ReadAsStringAsync();
                    sResp = JsonConvert.DeserializeObject<string>(json);
                    return sResp;
                }
            }
            catch (Exception e)
            {
                // On a thrown error the caller receives the exception text instead of "KO".
                sResp = e.Message;
            }
            return sResp;
        }
        
        /// <summary>
        /// METODO PARA DAR DE ALTA O BAJA EN EL SERVICIO DE NOTIFICACIONES
        /// </summary>
        public async Task<string> PutRecibirNotificacionesAsync(int emp, int cod, string estado)
        {
            string sResp = "KO";
            try
            {
                // GetStringAsync throws on a non-success status, so an HTTP error or network
                // failure lands in the empty catch and "KO" is returned. The new state travels as
                // the estado parameter of this GET.
                var response = await client.GetStringAsync("api/Notificaciones/putestado?empresa=" + emp.ToString() + "&codigo=" + cod.ToString() + "&estado=" + estado);
                // The body must be a JSON string literal: a quoted "OK" in the body becomes OK
                // without quotes. Task.Run moves the deserialization onto the thread pool.
                sResp = await Task.Run(() => JsonConvert.DeserializeObject<string>(response));
            }
            catch (Exception)
            {
            }
            return sResp;
        }

        /// <summary>
        /// METODO PARA CONSULTAR SI ESTA DISPONIBLE EL SERVICIO DE NOTIFICACIONES
        /// </summary>
        public async Task<string> GetRecibirNotificacionesAsync(int emp, int cod)
        {
            string sResp = "KO";
            try
            {
                // Same pattern as the state change above: any failure is swallowed and the initial
                // "KO" is returned.
                var response = await client.GetStringAsync("api/Notificaciones/estado?empresa=" + emp.ToString() + "&codigo=" + cod.ToString());
                sResp = await Task.Run(() => JsonConvert.DeserializeObject<string>(response));
            }
            catch (Exception)
            {
            }
            return sResp;
        }

        /// <summary>
        /// METODO PARA CONSULTAR EL ESTADO DEL MODO OSCURO
        /// </summary>
        public async Task<string> GetModoOscuroAsync(int emp, int cod)
        {
            string sResp = "KO";
            try
            {
                // The dark-mode setting is read through the same company and code query pair as
                // the notification state.
                var response = await client.GetStringAsync("api/inicio/GetModoOscuro?empresa=" + emp.ToString() + "&codigo=" + cod.ToString());
                sResp = await Task.Run(() => JsonConvert.DeserializeObject<string>(response));
            }
            catch (Exception)
            {
            }
            return sResp;
        }

        /// <summary>
        /// METODO PARA MODIFICAR EL ESTADO DEL MODO OSCURO
        /// </summary>
        public async Task<string> PutModoOscuroAsync(int emp, int cod, string estado)
        {
            string sResp = "KO";
            try
            {
                // As with the notification state, the new value goes in the estado query parameter
                // of a GET request.
                var response = await client.GetStringAsync("api/inicio/PutModoOscuro?empresa=" + emp.ToString() + "&codigo=" + cod.ToString() + "&estado=" + estado);
                sResp = await Task.Run(() => JsonConvert.DeserializeObject<string>(response));
            }
            catch (Exception)
            {
            }
            return sResp;
        }
    }
}
