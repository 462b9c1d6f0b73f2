/*
 * Wraps the backend's partesproduccion endpoints for production reports: listing client centres,
 * loading a report header, listing the workers on a roster, reading and saving one worker's
 * detail, and closing the day. Each method first copies the current TokenAcceso into the shared
 * HttpClient's bearer header. It then builds a query string, passing every string argument through
 * EscapeQuery, and sends a GET or a POST. A success status returns the deserialized model. A
 * non-success status or any exception returns a value carrying a message that starts with "KO-",
 * so failure arrives as data rather than as a thrown exception.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EvvoVan.Services.Data
{
    /// <summary>
    /// Settings are read from App.miMainPage and MauiProgram.Services at construction, so both must
    /// be ready before an instance is created.
    /// </summary>
    public class DataProduccion : IDataProduccion
    {
        SettingsService _settingsService;
        /// <summary>
        /// A single HttpClient serves every method of an instance, and each call overwrites its
        /// DefaultRequestHeaders.Authorization before sending.
        /// </summary>
        HttpClient client;

        public DataProduccion()
        {
            // Each call sets the bearer token again, so a later user's calls carry that user's token.
            _settingsService = (SettingsService)App.miMainPage.SettingsService;
            // Binds the "Settings" section to AppSettings. GetRequiredSection throws if that
            // section is absent, and the null-forgiving operator assumes IConfiguration is
            // registered in the service provider.
            var settings = ((Microsoft.Extensions.Configuration.IConfiguration)MauiProgram.Services.GetService(typeof(Microsoft.Extensions.Configuration.IConfiguration)))!.GetRequiredSection("Settings").Get<AppSettings>();
            // The trailing slash keeps the whole base path when relative paths such as
            // "api/partesproduccion/..." are resolved. Without it, a base ending in "/app" would
            // lose its "app" segment.
            client = new HttpClient { BaseAddress = new Uri(settings.APIBackendUrl + "/") };
            // TokenAcceso may still be empty here; the per-call refresh picks up the value current
            // at request time.
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
        }

        /// <summary>
        /// Percent-encodes a query value so that characters like &amp;, = or spaces can't split or
        /// end a parameter, and turns null into an empty value. For example, "A&amp;B" becomes
        /// "A%26B".
        /// </summary>
        private static string EscapeQuery(string value) => Uri.EscapeDataString(value ?? string.Empty);

        /// <summary>
        /// Returns the centres that the server lists for this company and worker. On failure the
        /// list holds a single CentroCliente built from the KO- message, so the first item has to
        /// be checked before the list is used as data.
        /// </summary>
        public async Task<ObservableCollection<CentroCliente>> GetCentros(string BBDD, int Empresa, int Trabajador, CancellationTokenSource tokenSource = null)
        {
            ObservableCollection<CentroCliente> list = new ObservableCollection<CentroCliente>();

            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // A null tokenSource falls back to CancellationToken.None, and the request then
                // ends only on completion or at the client's timeout.
                var response = await client.GetAsync($"api/partesproduccion/GetCentros?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Trabajador={Trabajador}", tokenSource?.Token ?? CancellationToken.None);

                if (response.IsSuccessStatusCode)
                {
                    // A body of "null" deserializes to null, which replaces the empty list created
                    // above.
                    list = JsonConvert.DeserializeObject<ObservableCollection<CentroCliente>>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    // The status code and response body are dropped here; only this fixed message
                    // reaches the caller.
                    list.Add(new CentroCliente("KO-Ha ocurrido un problema inesperado intentando obtener la lista de centros de cliente para partes de producción."));
                }
            }
            catch (Exception ex)
            {
                // Network errors, timeouts, JSON errors and cancellation all land here. A
                // cancelled request therefore yields a KO- item instead of an
                // OperationCanceledException.
                list.Add(new CentroCliente("KO-" + ex.Message));
            }

            return list;
        }

        /// <summary>
        /// Fetches the report header for the given centre, client and client centre. A failure is
        /// reported through a CabeceraParteProduccion constructed from the KO- message instead of a
        /// list entry.
        /// </summary>
        public async Task<CabeceraParteProduccion> GetCabeceraParte(string BBDD, int Empresa, int Trabajador, int Centro, int Cliente, int CentroCliente, CancellationTokenSource tokenSource = null)
        {
            CabeceraParteProduccion cabeceraParte;

            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.GetAsync($"api/partesproduccion/GetCabeceraParte?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Trabajador={Trabajador}&Centro={Centro}&Cliente={Cliente}&CentroCliente={CentroCliente}", tokenSource?.Token ?? CancellationToken.None);

                if (response.IsSuccessStatusCode)
                {
                    cabeceraParte = JsonConvert.DeserializeObject<CabeceraParteProduccion>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    cabeceraParte = new CabeceraParteProduccion("KO-Ha ocurrido un problema inesperado intentando obtener la cabecera del parte de producción.");
                }
            }
            catch (Exception ex)
            {
                cabeceraParte = new CabeceraParteProduccion("KO-" + ex.Message);
            }

            return cabeceraParte;
        }

        /// <summary>
        /// Interpolation formats TrabajadorGrabaProduccion as "True" or "False". Fecha is escaped
        /// but otherwise sent in whatever format the caller passes.
        /// </summary>
        public async Task<ObservableCollection<TrabajadorCuadrante>> GetTrabajadoresConCuadrante(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, string Fecha, bool TrabajadorGrabaProduccion, CancellationTokenSource tokenSource = null)
        {
            ObservableCollection<TrabajadorCuadrante> list = new ObservableCollection<TrabajadorCuadrante>();

            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.GetAsync($"api/partesproduccion/GetTrabajadoresConCuadrante?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Centro={Centro}&Cliente={Cliente}&CentroCliente={CentroCliente}&Trabajador={Trabajador}&Fecha={EscapeQuery(Fecha)}&TrabajadorGrabaProduccion={TrabajadorGrabaProduccion}", tokenSource?.Token ?? CancellationToken.None);

                if (response.IsSuccessStatusCode)
                {
                    list = JsonConvert.DeserializeObject<ObservableCollection<TrabajadorCuadrante>>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    list.Add(new TrabajadorCuadrante("KO-Ha ocurrido un problema inesperado intentando obtener la lista de trabajadores con cuadrante."));
                }
            }
            catch (Exception ex)
            {
                list.Add(new TrabajadorCuadrante("KO-" + ex.Message));
            }

            return list;
        }

        /// <summary>
        /// Reads data through a POST by sending the worker as the JSON body, and returns the
        /// TrabajadorCuadrante the server fills in. There is no cancellation parameter, so the
        /// caller can't cancel this call.
        /// </summary>
        public async Task<TrabajadorCuadrante> GetDetalleTrabajador(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, string Fecha, bool TrabajadorGrabaProduccion, TrabajadorCuadrante Trabajador)
        {
            TrabajadorCuadrante trabajadorCuadrante;

            try
            {
                var stringContent = new StringContent(JsonConvert.SerializeObject(Trabajador), Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.PostAsync($"api/partesproduccion/GetDetalleTrabajador?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Centro={Centro}&Cliente={Cliente}&CentroCliente={CentroCliente}&Fecha={EscapeQuery(Fecha)}&TrabajadorGrabaProduccion={TrabajadorGrabaProduccion}", stringContent);

                if (response.IsSuccessStatusCode)
                {
                    trabajadorCuadrante = JsonConvert.DeserializeObject<TrabajadorCuadrante>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    trabajadorCuadrante = new TrabajadorCuadrante("KO-Ha ocurrido un problema inesperado intentando obtener el detalle del trabajador del cuadrante.");
                }
            }
            catch (Exception ex)
            {
                trabajadorCuadrante = new TrabajadorCuadrante("KO-" + ex.Message);
            }

            return trabajadorCuadrante;
        }

        /// <summary>
        /// Posts the edited worker and decodes the reply as a JSON string. The body must therefore
        /// be a quoted JSON string: bare text fails to parse and comes back as "KO-" plus the parse
        /// error.
        /// </summary>
        public async Task<string> UpdateDetalleTrabajador(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, string Fecha, TrabajadorCuadrante Trabajador)
        {
            string result;

            try
            {
                var stringContent = new StringContent(JsonConvert.SerializeObject(Trabajador), Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.PostAsync($"api/partesproduccion/UpdateDetalleTrabajador?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Centro={Centro}&Cliente={Cliente}&CentroCliente={CentroCliente}&Fecha={EscapeQuery(Fecha)}", stringContent);

                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    result = "KO-Ha ocurrido un problema inesperado al intentar actualizar el detalle de producción del trabajador.";
                }
            }
            catch (Exception ex)
            {
                result = "KO-" + ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Closes the day with a null body; all of its data travel in the query string.
        /// </summary>
        public async Task<string> CerrarDia(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, string Fecha, bool TrabajadorGrabaProduccion)
        {
            string result;

            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.PostAsync($"api/partesproduccion/PostCerrarDia?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Centro={Centro}&Cliente={Cliente}&CentroCliente={CentroCliente}&Trabajador={Trabajador}&Fecha={EscapeQuery(Fecha)}&TrabajadorGrabaProduccion={TrabajadorGrabaProduccion}", null);

                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    result = "KO-Ha ocurrido un problema inesperado al intentar cerrar el día de producción.";
                }
            }
            catch (Exception ex)
            {
                result = "KO-" + ex.Message;
            }

            return result;
        }
    }
}
