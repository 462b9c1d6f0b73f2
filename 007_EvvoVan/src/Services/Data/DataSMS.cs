/*
 * Sends and reads SMS chat messages through the backend's Notificaciones REST endpoints, using one
 * HttpClient set up in the constructor from the app configuration and the settings service. Each
 * method reads the current database number from the settings service, and for chats also the
 * company and candidate code. It renews the bearer header from the stored access token, then
 * either posts the SMS as JSON or issues a GET with query parameters. Write methods return "OK" or
 * a Spanish error text instead of throwing, while read methods return an empty collection on any
 * failure.
 */
using EvvoVan.Models;
using EvvoVan.Models.CustomModels;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


namespace EvvoVan.Services.Data
{
    public class DataSMS : IDataSMS
    {
        // Servicios/objetos 
        private SettingsService _settingsService;
        /// <summary>
        /// All methods share this client, and its default headers belong to this instance, so the
        /// Authorization value set by one call stays in place for the next.
        /// </summary>
        private HttpClient client;

        // Constructor
        public DataSMS()
        {
            // Any failure here, such as a missing "Settings" section, is swallowed, which can
            // leave the client or the settings service only partly set up.
            try
            {
                client = new HttpClient();

                // Settings
                _settingsService = (SettingsService)App.miMainPage.SettingsService;

                // Inicializar cliente rest
                AppSettings appSettings = ((IConfiguration)MauiProgram.Services.GetService(typeof(IConfiguration))).GetRequiredSection("Settings").Get<AppSettings>();
                // The trailing slash keeps the base path's last segment when relative paths like
                // "api/Notificaciones/addsms" are resolved against it; without the slash, that
                // segment would be replaced.
                client.BaseAddress = new Uri(appSettings.APIBackendUrl + "/");
                // Each call sets the token again, so a later user's calls carry that user's token.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            }
            catch (Exception)
            {
            }
        }

        public async Task<string> AddSMS(SMS sms)
        {
            // This generic text is returned unchanged when the server answers with a non-success
            // status.
            string sResp = "Ha ocurrido un imprevisto, inténtalo de nuevo más tarde";

            int iBBDD = _settingsService.BBDD;
            try
            {
                // The database number travels in the body as text, so 3 becomes "3". This writes
                // into the caller's SMS object.
                sms.BBDD = iBBDD.ToString();
                StringContent content = new StringContent(JsonConvert.SerializeObject(sms), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                HttpResponseMessage response = await client.PostAsync("api/Notificaciones/addsms", content);

                // Enviado
                if (response.IsSuccessStatusCode)
                {
                    // The body is a JSON string, so it is deserialized to strip the quotes. Any
                    // reply that does not contain "KO" then counts as success.
                    sResp = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());

                    // Comprueba el resultado de la API
                    if (!sResp.Contains("KO")) return "OK";
                    else return "Ha ocurrido un imprevisto: " + sResp;

                }
            }
            catch (Exception ex)
            {
                // The exception message, for example from a network failure, is appended to the
                // error text.
                return "Ha ocurrido un imprevisto: " + ex.Message;
            }

            return sResp;
        }

        public async Task<string> UpdateEstadoSMS(SMS sms)
        {
            string sResp = "Ha ocurrido un imprevisto, inténtalo de nuevo más tarde";

            int iBBDD = _settingsService.BBDD;
            try
            {
                sms.BBDD = iBBDD.ToString();
                StringContent content = new StringContent(JsonConvert.SerializeObject(sms), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                HttpResponseMessage response = await client.PostAsync("api/Notificaciones/updatesms", content);

                // Enviado
                if (response.IsSuccessStatusCode)
                {
                    // Unlike AddSMS, only an exact "OK" reply counts as success. Any other text,
                    // even one with extra spaces, is reported as an error.
                    sResp = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());

                    // Comprueba el resultado de la API
                    if (sResp == "OK") return "OK";
                    else return "Ha ocurrido un imprevisto: " + sResp;
                }
            }
            catch (Exception ex)
            {
                return "Ha ocurrido un imprevisto: " + ex.Message;
            }

            return sResp;
        }

        public async Task<ObservableCollection<SMS>> GetMisSMSPorChat(int empresa, long codigo, long codigoconversacion, CancellationTokenSource TokenSource)
        {
            // Respuesta inicial
            ObservableCollection<SMS> collectionSMS = new ObservableCollection<SMS>();

            int iBBDD = _settingsService.BBDD;

            // Recuperar los SMS de la conversación
            string json;
            try
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // Cancelling TokenSource aborts the request. The resulting exception is caught
                // below, and the empty collection is returned.
                json = await client.GetStringAsync($"api/Notificaciones/sms?BBDD={iBBDD}&empresa={empresa}&codigo={codigo}&codigoconversacion={codigoconversacion}", TokenSource.Token);
                // Deserialization runs as a thread-pool task whose Result is waited on
                // synchronously.
                collectionSMS = Task.Run(() => { return JsonConvert.DeserializeObject<ObservableCollection<SMS>>(json); }).Result;
            }
            catch (Exception)
            {
            }

            return collectionSMS;
        }

        public async Task<ObservableCollection<SMS>> GetMisChats(string tipo, string fechaDesde, string fechaHasta, CancellationTokenSource TokenSource)
        {
            // Respuesta inicial
            ObservableCollection<SMS> collectionSMS = new ObservableCollection<SMS>();

            int iBBDD = _settingsService.BBDD;
            int iEmpresa = _settingsService.Empresa;
            // The candidate code, company and database come from settings, so callers choose only
            // the chat type and the date range.
            int codigo = _settingsService.CodigoCandidato;

            // Recuperar Mis chats
            string json;
            try
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // The tipo value and both dates are placed into the query string exactly as
                // passed, without URL encoding.
                json = await client.GetStringAsync($"api/Notificaciones/chats?BBDD={iBBDD}&empresa={iEmpresa}&codigo={codigo}&tipo={tipo}&fechadesde={fechaDesde}&fechahasta={fechaHasta}", TokenSource.Token);
                collectionSMS = Task.Run(() => { return JsonConvert.DeserializeObject<ObservableCollection<SMS>>(json); }).Result;
            }
            catch (Exception)
            {
            }

            return collectionSMS;
        }
    }
}
