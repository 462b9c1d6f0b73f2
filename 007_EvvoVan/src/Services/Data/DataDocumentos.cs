/*
 * Fetches document lists, single document contents, document types and income-tax (IRPF) companies
 * from a backend REST API, and uploads documents to it. Each method builds a query string from its
 * arguments plus session values read from the settings service (database, company, worker,
 * candidate, user), sends it with the shared client, and deserializes the JSON reply with
 * Newtonsoft.Json. The constructor reads the settings service and the backend URL once, and the
 * methods rely on both. On failure, the list methods return an empty collection and the content
 * methods return an empty string. The type-list and upload methods instead return entries or text
 * starting with "KO-".
 */
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Helpers;
using System.Collections.ObjectModel;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace EvvoVan.Services.Data
{
    /// <summary>
    /// Data service for document endpoints. Every call goes through one HttpClient whose base
    /// address is fixed in the constructor; each call sets the bearer token again, so a later
    /// user's calls carry that user's token.
    /// </summary>
    public class DataDocumentos: IDataDocumentos
    {
        /// <summary>
        /// Session source read at call time, not at construction, so the next request picks up any
        /// change to its database, company, worker, candidate, user or token.
        /// </summary>
        private SettingsService? _settingsService;
        private HttpClient client;
        private readonly FuncionesGlobales fg = new FuncionesGlobales();


        public DataDocumentos()
        {
            try
            {

                client = new HttpClient();

                // The cast requires the main page's settings service to be the concrete
                // SettingsService; otherwise it throws, and the empty catch leaves the client with
                // no base address or token.
                _settingsService = ((EvvoVan.Services.Settings.SettingsService)(App.miMainPage.SettingsService));

                // Binds the "Settings" configuration section to AppSettings; GetRequiredSection
                // throws when that section is absent, and the catch below absorbs that too.
                var Configuracion = MauiProgram.Services.GetService<IConfiguration>()!.GetRequiredSection("Settings").Get<AppSettings>();
                // The added trailing slash keeps the last path segment of APIBackendUrl when the
                // relative "api/..." paths are resolved against it; without the slash, that
                // segment would be replaced by "api".
                client.BaseAddress = new Uri(Configuracion!.APIBackendUrl + "/");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService!.TokenAcceso);
            }
            catch (Exception)
            { }
        }


        /// <summary>
        /// Returns at most one certificate, because the reply is a single Documento that is wrapped
        /// in a collection like the other lists. The company is taken from the argument, while the
        /// worker and user come from the session.
        /// </summary>
        public async Task<ObservableCollection<Documento>> GetCertificadoRetencionIRPF(int empresaCertificado, int ejercicio, DateTime? dFecha, CancellationTokenSource TokenSource)
        {
            ObservableCollection<Documento> documentos = [];
            FuncionesGlobales fg = new();
            string sFecha = "";

            try
            {
                // A null date sends an empty Fecha parameter; otherwise the date is formatted as
                // two-digit day, two-digit month and four-digit year.
                if (dFecha != null)
                    sFecha = ((DateTime)dFecha).ToString("dd/MM/yyyy");

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService!.TokenAcceso);
                var json = await client.GetStringAsync($"api/documentos/GetCertificadosIRPF?BBDD={_settingsService!.BBDD}&Empresa={empresaCertificado}" +
                                                              $"&Trabajador={_settingsService.Trabajador}&Ejercicio={ejercicio}&Fecha={sFecha}&Usuario={_settingsService.Usuario}", TokenSource.Token);

                // Deserialization runs on a thread-pool thread through Task.Run, off the calling
                // thread.
                Documento documento = await Task.Run(() => Newtonsoft.Json.JsonConvert.DeserializeObject<Documento>(json));

                // "KO|" is searched anywhere in Archivo, not only at its start. When it is found,
                // the caller gets the same empty collection as on a failed request.
                if (!documento.Archivo.Contains("KO|"))
                    // Solo se escribe el certificado si el código de archivo es distinto de "KO".
                    documentos.Add(documento);

            }
            catch (Exception) { }

            // Network errors, cancellation through TokenSource and bad JSON all end in the empty
            // catch, so they reach the caller as an empty collection rather than an exception.
            return documentos;
        }

        /// <summary>
        /// Like the other list methods, dates here are sent in a fixed "dd/MM/yyyy" format,
        /// whatever the device culture.
        /// </summary>
        public async Task<ObservableCollection<Documento>> GetDocumentosEmpresa(DateTime? dFechaDesde, DateTime? dFechaHasta, string sTipoDocumento, CancellationTokenSource TokenSource)
        {
            ObservableCollection<Documento> documentos = [];
            FuncionesGlobales fg = new();
            string strFechaHasta = "";
            string strFechaDesde = "";

            try
            {
                if (dFechaDesde != null) strFechaDesde = ((DateTime)dFechaDesde).ToString("dd/MM/yyyy");
                if (dFechaHasta != null) strFechaHasta = ((DateTime)dFechaHasta).ToString("dd/MM/yyyy");

                // Company and worker come from the session; the caller supplies only the date
                // range and the document type, which is inserted as given.
                var strLlamada = $"api/documentos/GetDocumentosPorEmpresa?BBDD={_settingsService!.BBDD}&Empresa={_settingsService.Empresa}&Trabajador={_settingsService.Trabajador}";
                strLlamada += $"&FechaDesde={strFechaDesde}&FechaHasta={strFechaHasta}&TipoDocumento={sTipoDocumento}";

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService!.TokenAcceso);
                var json = await client.GetStringAsync(strLlamada, TokenSource.Token);

                // The deserialized collection replaces the empty one; if deserialization throws,
                // the empty one is returned.
                documentos = await Task.Run(() => Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<Documento>>(json));

            }
            catch (Exception) { }

            return documentos;
        }

        /// <summary>
        /// Same flow as GetDocumentosEmpresa, but it uses the per-worker endpoint and also sends
        /// the session's candidate code.
        /// </summary>
        public async Task<ObservableCollection<Documento>> GetDocumentosTrabajador(DateTime? dFechaDesde, DateTime? dFechaHasta, string sTipoDocumento, CancellationTokenSource TokenSource)
        {
            ObservableCollection<Documento> documentos = [];
            FuncionesGlobales fg = new();
            string strFechaHasta = "";
            string strFechaDesde = "";

            try
            {
                if (dFechaDesde != null) strFechaDesde = ((DateTime)dFechaDesde).ToString("dd/MM/yyyy");
                if (dFechaHasta != null) strFechaHasta = ((DateTime)dFechaHasta).ToString("dd/MM/yyyy");

                var strLlamada = $"api/documentos/GetDocumentosPorTrabajador?BBDD={_settingsService!.BBDD}&Empresa={_settingsService.Empresa}&Trabajador={_settingsService.Trabajador}";
                strLlamada += $"&Candidato={_settingsService.CodigoCandidato}&FechaDesde={strFechaDesde}&FechaHasta={strFechaHasta}&TipoDocumento={sTipoDocumento}";

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService!.TokenAcceso);
                var json = await client.GetStringAsync(strLlamada, TokenSource.Token);

                documentos = await Task.Run(() => Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<Documento>>(json));

            }
            catch (Exception) { }

            return documentos;
        }

        /// <summary>
        /// The document is located by the composite key taken from the given Documento: company,
        /// centre, entity type, entity, type code and counter. No cancellation token is passed.
        /// </summary>
        public async Task<string> GetDocumento(Documento documento)
        {
            string sDocumento = "";
            string strLlamada = "";
            // This read is outside the try, so a missing settings service throws to the caller
            // instead of returning an empty string.
            int iBBDD = _settingsService!.BBDD;

            try
            {
                strLlamada = $"api/documentos/GetDocumentoByID?BBDD={iBBDD}&Empresa={documento.Empresa}&Centro={documento.Centro}";
                strLlamada += $"&TipoEntidad={documento.TipoEntidad}&Entidad={documento.Entidad}&TipoDocumento={documento.TipoDocumento!.Codigo}&Contador={documento.Contador}";

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService!.TokenAcceso);
                var json = await client.GetStringAsync(strLlamada);

                // The reply body is a JSON-encoded string, so it is deserialized as a string and
                // not used raw.
                sDocumento = await Task.Run(() => Newtonsoft.Json.JsonConvert.DeserializeObject<String>(json));

                // Every "OK-" occurrence is removed, not just a leading one: "OK-abc" becomes
                // "abc". A reply starting with "KO-" passes through unchanged.
                sDocumento = sDocumento.Replace("OK-","");  
            }
            catch (Exception) { }

            return sDocumento;
        }

        /// <summary>
        /// Unlike the other list methods, the type comes first and may be null; a null type is sent
        /// as an empty TipoDocumento parameter.
        /// </summary>
        public async Task<ObservableCollection<Documento>> GetNominas(string? sTipoDocumento, DateTime? dFechaDesde, DateTime? dFechaHasta, CancellationTokenSource TokenSource)
        {
            ObservableCollection<Documento> documentos = [];
            FuncionesGlobales fg = new();
            string strFechaHasta = "";
            string strFechaDesde = "";
            string strTipoDocumento = "";

            try
            {

                // Converting null to "" keeps the query parameter present but blank, instead of
                // leaving the text "TipoDocumento=" followed by nothing from a null interpolation.
                if (sTipoDocumento != null) strTipoDocumento = sTipoDocumento;

                if (dFechaDesde != null) strFechaDesde = ((DateTime)dFechaDesde).ToString("dd/MM/yyyy");
                if (dFechaHasta != null) strFechaHasta = ((DateTime)dFechaHasta).ToString("dd/MM/yyyy");

                var strLlamada = $"api/documentos/GetNominas?BBDD={_settingsService!.BBDD}&Empresa={_settingsService.Empresa}&Trabajador={_settingsService.Trabajador}" +
                                 $"&FechaDesde={strFechaDesde}&FechaHasta={strFechaHasta}&TipoDocumento={strTipoDocumento}";

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService!.TokenAcceso);
                var response = await client.GetStringAsync(strLlamada, TokenSource.Token);

                documentos = await Task.Run(() => Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<Documento>>(response));

            }
            catch (Exception)
            {}

            return documentos;
        }

        public async Task<ObservableCollection<TipoDocumento>> GetTipoDocumentos(string BBDD, int Empresa, string sTipo = "", bool EsSubida = false, CancellationTokenSource? TokenSource = null)
        {
            ObservableCollection<TipoDocumento> lstTiposDocumentos = [];

            try
            {
                string url;

                // Only the exact uppercase "NOMINAS" selects the payroll-type endpoint, which does
                // not send EsSubida. Any other value, including the default "", uses the general
                // endpoint.
                if (sTipo == "NOMINAS")
                    url = $"api/documentos/GetTipoNominas?BBDD={BBDD}&Empresa={Empresa}";
                else
                    url = $"api/documentos/GetTipoDocumentos?BBDD={BBDD}&Empresa={Empresa}&EsSubida={EsSubida}";

                HttpResponseMessage response;

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService!.TokenAcceso);
                if (TokenSource == null)
                    response = await client.GetAsync(url);
                else
                    response = await client.GetAsync(url, TokenSource.Token);

                // The status is checked explicitly here, so a non-success reply gives one "KO-"
                // entry instead of an empty list.
                if (response.IsSuccessStatusCode)
                {
                    lstTiposDocumentos = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<TipoDocumento>>(await response.Content.ReadAsStringAsync());

                    // A first entry with empty Codigo, labelled as no selection, is inserted at
                    // index 0. This also happens on the "NOMINAS" path whenever EsSubida is true.
                    if (EsSubida == true)
                    {
                        lstTiposDocumentos!.Insert(0, new TipoDocumento
                        {
                            Codigo = "",
                            Nombre = "-- Sin Seleccionar"
                        });
                    }
                }
                else
                    lstTiposDocumentos.Add(new TipoDocumento("KO-Ha ocurrido un error inesperado al intentar obtener " + (sTipo == "NOMINAS" ? "el listado tipos de nóminas." : "el listado de tipos de documentos.")));
            }
            catch (Exception ex)
            {
                // The exception is reported in the same shape as a non-success status: one entry
                // built from "KO-" plus the exception message.
                lstTiposDocumentos.Add(new TipoDocumento("KO-" + ex.Message));
            }

            return lstTiposDocumentos!;
        }

        /// <summary>
        /// BBDD, company and worker all come from the caller rather than the session. Errors are
        /// reported as in GetTipoDocumentos, and no cancellation token is accepted.
        /// </summary>
        public async Task<ObservableCollection<TipoDocumento>> GetTipoDocumentosObligatoriosNoProporcionados(string BBDD, int Empresa, int Trabajador)
        {
            ObservableCollection<TipoDocumento> lstTiposDocumentos = [];

            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService!.TokenAcceso);
                var response = await client.GetAsync($"api/documentos/GetTipoDocumentosObligatoriosNoProporcionados?BBDD={BBDD}&Empresa={Empresa}&Trabajador={Trabajador}");

                if (response.IsSuccessStatusCode)
                    lstTiposDocumentos = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<TipoDocumento>>(await response.Content.ReadAsStringAsync());
                else
                    lstTiposDocumentos.Add(new TipoDocumento("KO-Ha ocurrido un error inesperado al intentar obtener los tipos de documentos obligatorios sin proporcionar."));
            }
            catch (Exception ex)
            {
                lstTiposDocumentos.Add(new TipoDocumento("KO-" + ex.Message));
            }

            return lstTiposDocumentos!;
        }

        /// <summary>
        /// Without a TokenSource the request uses CancellationToken.None and cannot be cancelled.
        /// The year is sent as the string given.
        /// </summary>
        public async Task<ObservableCollection<Empresa>> GetEmpresasIRPF(string sEjercicio, CancellationTokenSource? TokenSource = null)
        {
            ObservableCollection<Empresa> empresas = [];
            int iBBDD = _settingsService!.BBDD;
            string strLlamada = "";

            try
            {
                strLlamada = $"api/documentos/GetEmpresasCertificadoIRPF?BBDD={iBBDD}&Empresa={_settingsService.Empresa}";
                strLlamada += $"&Candidato={_settingsService.CodigoCandidato}&Ejercicio={sEjercicio}";

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService!.TokenAcceso);
                var json = await client.GetStringAsync(strLlamada, TokenSource?.Token ?? CancellationToken.None);

                empresas = await Task.Run(() => Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<Empresa>>(json));
            }
            catch (Exception) { }

            return empresas;
        }

        /// <summary>
        /// Returns the backend's string on a success status. It returns a "KO-" message both on a
        /// non-success status and when an exception is thrown.
        /// </summary>
        public async Task<string> AddDocumento(Documento documento)
        {
            try
            {
                // The whole Documento is serialized as the UTF-8 JSON body, while the database,
                // candidate and user travel in the query string.
                var enviarDocumento = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(documento), System.Text.Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService!.TokenAcceso);
                HttpResponseMessage response = await client.PostAsync($"api/documentos/PostDocumento?" +
                            $"BBDD={_settingsService!.BBDD}&Candidato={_settingsService.CodigoCandidato}&Usuario={_settingsService.Usuario}", enviarDocumento);

                // A success reply is itself a JSON-encoded string and is returned as is. A
                // non-success status falls through to the "KO-" text below.
                if (response.IsSuccessStatusCode)
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception) { }

            return "KO-Ha ocurrido un error inesperado al intentar subir el documento.";
        }

        /// <summary>
        /// Returns only the Archivo field of the reply, or an empty string if anything fails.
        /// </summary>
        public async Task<string> GetDocumentoNomina(Documento nomina)
        {
            string sDocumento = "";
            string strLlamada = "";
            int iBBDD = _settingsService!.BBDD;

            try
            {
                strLlamada = $"api/documentos/GetDocuNomina?BBDD={iBBDD}&Empresa={nomina.Empresa}&Centro={nomina.Centro}";
                strLlamada += $"&NumNomina={nomina.NumNomina}&TipoNomina={nomina.TipoDocumento!.Codigo}&ImpreLiq={nomina.ImprimeLiquidacion}&Contrato={nomina.ContratoLaboral}";
                // The month is left-padded to two digits and the year digits follow it, so month 3
                // becomes "03" plus the year and month 11 stays "11" plus the year.
                strLlamada += $"&Numero={nomina.NumRecibo}&MesAnioLiq={nomina.MesLiquidacion.ToString().PadLeft(2, '0') + nomina.AnyoLiquidacion.ToString()}&Usuario={_settingsService.Usuario}";

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService!.TokenAcceso);
                var json = await client.GetStringAsync(strLlamada);

                // Unlike GetDocumento, the reply here is a full Documento rather than a plain
                // string, and no "OK-" is stripped.
                Documento docu2 = await Task.Run(() => Newtonsoft.Json.JsonConvert.DeserializeObject<Documento>(json));

                sDocumento = docu2.Archivo;
            }
            catch (Exception) { }

            return sDocumento;
        }
    }
}
