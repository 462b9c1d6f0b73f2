/*
 * Fetches job offers, the candidate's own offers and an offer map, and adds or removes an
 * inscription, through one HttpClient. That client is set up once from the app settings and from
 * the access token held by the main page's settings service. Each method rewrites the Bearer
 * authorization header from the current token, builds the query string from its arguments and
 * deserializes the JSON body with Newtonsoft. Failures are not thrown: they come back as text, or
 * as a model whose message starts with "KO-". The exception is GetOfertas, which returns an empty
 * collection when an exception occurs.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using EvvoVan.Models;
using EvvoVan.Models.CustomModels;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using Newtonsoft.Json;

namespace EvvoVan.Services.Data
{
    public class DataOfertas:IDataOfertas
    {
        #region Propiedades
            /// <summary>
            /// Cast to the concrete SettingsService; its TokenAcceso supplies the Bearer token for
            /// every request.
            /// </summary>
            private SettingsService _settingsService;
            private HttpClient client;
            private string sParticularidades;

        #endregion

        #region Constructor
            public DataOfertas()
            {
                // If configuration or the settings service is unavailable, the swallowed exception
                // leaves client or _settingsService unset. The first request then throws inside
                // its own try and comes back through that method's catch.
                try
                {
                    client = new HttpClient();
                    _settingsService =(SettingsService) App.miMainPage.SettingsService;
                    AppSettings appSettings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();
                    sParticularidades = appSettings.Particularidades;
                    client.BaseAddress = new Uri(appSettings.APIBackendUrl + "/");
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                }
                catch (Exception )
                {
                    //La excepción la capturará el método que instancie esta clase.
                }

            }
        #endregion

        #region Metodos
        
        /// <summary>
            /// Metodo que obtiene un observacle collection a partir del modelo común
            /// </summary>            
            public async Task<ObservableCollection<CardDataModel>> GetOfertas(string BBDD, long Candidato, int Empresa = -1, string FechaDesde = "", string FechaHasta = "", System.Threading.CancellationTokenSource tokenSource = null)
            {
                ObservableCollection<CardDataModel> NewCollection = new ObservableCollection<CardDataModel>();
                try
                {
                    // Reassigned on each call so that a token renewed in settings after
                    // construction is the one sent. This changes the shared client's default
                    // headers, so it has to run before the request.
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                    // "-1" and "0" both mean no database filter and are sent as an empty value;
                    // for example, BBDD="0" yields "&BBDD=&Candidato=...".
                    if (BBDD == "-1" || BBDD == "0")
                    {
                        BBDD = "";
                    }
                    string sConsulta = ($"api/Ofertas/GetOfertas?APIUsu=YOUR_API_USER&APIPWD=YOUR_API_PASSWORD" +
                                       $"&BBDD={BBDD}" +
                                       $"&Candidato={Candidato}");
                    // -1 is the sentinel for no company, so with the default arguments the query
                    // carries only BBDD and Candidato.
                    if (Empresa != -1)
                    {
                        sConsulta += $"&Empresa={Empresa}";
                    }

                    // Dates are appended exactly as given, with no formatting; null, empty or
                    // whitespace-only strings are left out of the query.
                    if (!string.IsNullOrWhiteSpace(FechaDesde))
                    {
                        sConsulta = sConsulta + "&FechaDesde=" + FechaDesde;
                    }
                    if (!string.IsNullOrWhiteSpace(FechaHasta))
                    {
                        sConsulta = sConsulta + "&FechaHasta=" + FechaHasta;
                    }
                    
                    using HttpResponseMessage httpResponse = await client.GetAsync(sConsulta, tokenSource?.Token ?? System.Threading.CancellationToken.None);

                    // The request uses tokenSource's token when one is passed and
                    // CancellationToken.None otherwise. A cancellation throws and ends in the
                    // catch below.
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        string json = await httpResponse.Content.ReadAsStringAsync();
                        // On success the server's array replaces the empty collection created at
                        // the start.
                        NewCollection = JsonConvert.DeserializeObject<ObservableCollection<CardDataModel>>(json);
                    }
                    else
                    {
                        //No se ha podido obtener la lista de ofertas correctamente.
                        NewCollection.Add(new CardDataModel("KO-" + $"Ha ocurrido un problema inesperado intentando obtener las ofertas."));
                    }

                }
                catch (Exception )
                {
                // Exceptions, cancellation included, yield an empty collection with no KO card. An
                // empty result can therefore mean either no offers or a failure.
                NewCollection.Clear();
                }
                return NewCollection;
            }

        /// <summary>
        /// Metodo que obtiene un observacle collection a partir del modelo común
        /// </summary>            
        public async Task<ObservableCollection<CardDataModel>> GetMisOfertas(string BBDD, long Candidato, int Empresa = -1, string FechaDesde = "", string FechaHasta = "", System.Threading.CancellationTokenSource tokenSource = null)
        {
            ObservableCollection<CardDataModel> NewCollection = new ObservableCollection<CardDataModel>();
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // Unlike GetOfertas, BBDD is sent unchanged, so "-1" or "0" reach the server as
                // given.
                string sConsulta = ($"api/Ofertas/GetMisOfertas?BBDD={BBDD}" +
                                   $"&Candidato={Candidato}");
                if (Empresa != -1)
                {
                    sConsulta += $"&Empresa={Empresa}";
                }

                if (!string.IsNullOrWhiteSpace(FechaDesde))
                {
                    sConsulta = sConsulta + "&FechaDesde=" + FechaDesde;
                }
                if (!string.IsNullOrWhiteSpace(FechaHasta))
                {
                    sConsulta = sConsulta + "&FechaHasta=" + FechaHasta;
                }

                using HttpResponseMessage httpResponse = await client.GetAsync(sConsulta, tokenSource?.Token ?? System.Threading.CancellationToken.None);

                if (httpResponse.IsSuccessStatusCode)
                {
                    string json = await httpResponse.Content.ReadAsStringAsync();
                    NewCollection = JsonConvert.DeserializeObject<ObservableCollection<CardDataModel>>(json);
                }
                else
                {
                    //No se ha podido obtener la lista de ofertas correctamente.
                    NewCollection.Add(new CardDataModel("KO-" + $"Ha ocurrido un problema inesperado intentando obtener tus ofertas."));
                }

            }
            catch (Exception e)
            {
                NewCollection.Clear();
                // Here an exception, cancellation included, becomes a single KO card that carries
                // the exception message.
                NewCollection.Add(new CardDataModel("KO-" + e.Message));
            }
            return NewCollection;
        }

        /// <summary>
        /// Enrols the candidate in the offer identified by company, centre and offer number. Every
        /// value goes in the query string and the POST has no body. Returns the server's string on
        /// success and a "KO-" message otherwise.
        /// </summary>
        public async Task<string> AddInscripcion(string BBDD, int Empresa, int Centro, int Oferta, long Candidato)
        {
            string Resultado;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                using HttpResponseMessage httpResponse = await client.PostAsync($"api/ofertas/PostInsertarInscripcion?BBDD={BBDD}" +
                                                                                    $"&Empresa={Empresa}&Centro={Centro}&Oferta={Oferta}&Candidato={Candidato}", null);
                if (httpResponse.IsSuccessStatusCode)
                {
                    string json = await httpResponse.Content.ReadAsStringAsync();
                    Resultado = JsonConvert.DeserializeObject<string>(json);
                }
                else
                {
                    //No se ha podido inscribir.
                    Resultado = "KO-" + $"Ha ocurrido un problema inesperado intentando inscribirte en la oferta.";
                }
            }
            catch (Exception e)
            {
                Resultado = "KO-" + e.Message;
            }
            return Resultado;
        }
        /// <summary>
        /// Counterpart of AddInscripcion on the delete endpoint, with the same query parameters,
        /// the same empty body and the same "KO-" error convention.
        /// </summary>
        public async Task<string> DeleteInscripcion(string BBDD, int Empresa, int Centro, int Oferta, long Candidato )
        {
            string Resultado;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                using HttpResponseMessage httpResponse = await client.PostAsync($"api/ofertas/PostEliminarInscripcion?BBDD={BBDD}" +
                                                        $"&Empresa={Empresa}&Centro={Centro}&Oferta={Oferta}" +
                                                        $"&Candidato={Candidato}",null);

                if (httpResponse.IsSuccessStatusCode)
                {
                    string json = await httpResponse.Content.ReadAsStringAsync();
                    Resultado = JsonConvert.DeserializeObject<string>(json);
                }
                else
                {
                    //No se ha podido dar de baja.
                    Resultado = "KO-" + $"Ha ocurrido un problema inesperado intentando borrarte de la oferta.";
                }
            }
            catch (Exception e)
            {
                Resultado = "KO-" + e.Message;
            }
            return Resultado;
        }
        #endregion

        /// <summary>
        /// Unlike the list methods, this call takes no cancellation token and always sends Empresa,
        /// even when it is -1.
        /// </summary>
        public async Task<MapaOfertas> GetMapaOfertas(string BBDD, int Empresa, long Candidato)
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                using HttpResponseMessage httpResponse = await client.GetAsync($"api/Ofertas/GetMapaOfertas?BBDD={BBDD}" +
                                                    $"&Empresa={Empresa}&Candidato={Candidato}");

                if (httpResponse.IsSuccessStatusCode)
                {
                    string json = await httpResponse.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<MapaOfertas>(json);
                }
                else
                {
                    //No se ha podido obtener el mapa de ofertas correctamente.
                    return new MapaOfertas("KO-" + $"Ha ocurrido un problema inesperado intentando obtener el mapa de ofertas.");
                }

            }
            catch (Exception e)
            {
                // MapaOfertas has a constructor taking a message, and both failure paths use it.
                // Callers therefore always receive an object and check its text for the "KO-"
                // prefix.
                return new MapaOfertas("KO-" + e.Message);
            }

        }

    }
}
