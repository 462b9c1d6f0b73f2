/*
 * Wraps the backend's document-signing endpoints under api/firma. It lists documents to sign and
 * their related documents, fetches medical-exam data and document PDFs, and records viewed,
 * accepted/rejected and signed states. One HttpClient is built in the constructor with the
 * configured base address, and every method shares it. Each method resets the bearer header from
 * the settings service's current token just before sending. No public method lets an error escape:
 * HTTP failures and exceptions become a string starting with "KO-", a Mensaje starting with "KO-"
 * on the returned object or single list item, or false for the pending-documents check.
 */
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.Http.Headers;
using System.Text;

namespace EvvoVan.Services.Data
{
    public class DataFirma : IDataFirma
    {
        /// <summary>
        /// Source of TokenAcceso, which is read again on every call, so a token renewed in settings
        /// is used by the next request without rebuilding this service.
        /// </summary>
        private SettingsService _settingsService;
        /// <summary>
        /// One client for every method; because the Authorization header lives in
        /// DefaultRequestHeaders, a request carries whichever token was set on the client most
        /// recently before it is sent.
        /// </summary>
        HttpClient client;

        string sParticularidades;

        /// <summary>
        /// The base address is fixed here, from the "Settings" section; each call sets the bearer
        /// token again, so a later user's calls carry that user's token. If any step throws, the
        /// exception is swallowed and the client is left without its base address, so each later
        /// request fails inside its own try and comes back as "KO-" plus the exception text.
        /// </summary>
        public DataFirma()
        {

            try
            {
                client = new HttpClient();

                // The cast throws InvalidCastException if the page's SettingsService is some other
                // implementation; that lands in the empty catch below.
                _settingsService = (SettingsService)App.miMainPage.SettingsService;
                var configuration= (IConfiguration)MauiProgram.Services.GetService(typeof(IConfiguration));
                // GetRequiredSection throws when the "Settings" section is missing. The '/'
                // appended to APIBackendUrl makes relative paths such as "api/firma/GetFirmaDocs"
                // resolve beneath the backend URL instead of replacing its last path segment.
                var appSettings = configuration.GetRequiredSection("Settings").Get<AppSettings>();
                client.BaseAddress = new Uri(appSettings.APIBackendUrl + "/");

                // Each call sets the token again, so a later user's calls carry that user's token.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                      "Bearer", _settingsService.TokenAcceso
                    );
            }
            catch (Exception ex)
            { 

            }
        } 

        /// <summary>
        /// Lists signing documents for one worker between two dates. On success the result is
        /// whatever the server's JSON array deserializes to; on a non-success status or an
        /// exception it is a one-item list whose only Mensaje starts with "KO-".
        /// </summary>
        public async Task<ObservableCollection<FirmaDocumento>> GetFirmaDocs(string BBDD,int Empresa,int Trabajador, DateTime FechaDesde, DateTime FechaHasta
            , string Ambito)
        {
            // Starts empty so both failure paths can add their single error item to a list that
            // already exists.
            ObservableCollection<FirmaDocumento> lstResultado = new ObservableCollection<FirmaDocumento>();

            // Stays empty unless Ambito matches one of the two labels below, in which case the
            // query ends with "Ambito=".
            string ambitodatos = "";
            string slink = "";

            try
            {

                if (Ambito == "Pendientes de Firma")
                {
                    ambitodatos = "1";
                }
                else if (Ambito == "Firmados")
                {
                    ambitodatos = "2";
                }
                // Dates are sent as "dd/MM/yyyy" with the invariant culture, so every phone sends
                // the same text whatever its regional settings. Values
                // go into the URL without escaping, so a BBDD holding '&' or '=' changes the
                // query.
                slink = String.Format("api/firma/GetFirmaDocs?BBDD={0}&Empresa={1}&Trabajador={2}&FechaDesde={3}&FechaHasta={4}&Ambito={5}" ,
                    BBDD, Empresa, Trabajador,FechaDesde.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), FechaHasta.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture),ambitodatos);

                    // Set right before the request so the token current at call time is used, not
                    // the one read in the constructor.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                    HttpResponseMessage response = await client.GetAsync(slink);

                    // Only 2xx statuses are parsed; the response body of any other status is not
                    // read.
                    if (response.IsSuccessStatusCode)
                    {
                        String res = await response.Content.ReadAsStringAsync();

                        // Replaces the empty list. A body of JSON null makes this null, and null
                        // is then returned as is.
                        lstResultado = JsonConvert.DeserializeObject<ObservableCollection<FirmaDocumento>>(res);
                    }
                    else
                    {
                        // Callers see the failure as a list that is not empty, so they have to
                        // check Mensaje for the "KO-" prefix to tell it from real data.
                        lstResultado.Add(new FirmaDocumento
                        {
                            Mensaje = "KO" + "-" + "Ha ocurrido un problema inesperado intentando obtener los documentos de firma."
                        });
                    }
                
            }
            catch (Exception ex)
            {
                // Clear plus one Add leaves exactly one item, whose Mensaje is "KO-" followed by
                // the exception message, e.g. a timeout or a JSON parse error.
                lstResultado.Clear();
                lstResultado.Add(new FirmaDocumento
                {
                    Mensaje = "KO" + "-" + ex.Message
                });
            }

            return lstResultado;
        }

        /// <summary>
        /// Fetches the documents related to one signing submission, identified by the company,
        /// centre, contract, action, entity, counter and type values. It follows the same success
        /// and failure shape as GetFirmaDocs.
        /// </summary>
        public async Task<ObservableCollection<FirmaDocumentoRel>> GetFirmaDocsRel(string BBDD, int Empresa, int Centro, int Contrato, string Accion
            , string Entidad, int Contador, string TipoEntidad, string TipoDocumento)
        {
            ObservableCollection<FirmaDocumentoRel> lstResultado = new ObservableCollection<FirmaDocumentoRel>();

            string slink = "";

            try
            {
                // All nine values are formatted into the query string exactly as given, with
                // nothing escaped. A null string argument becomes an empty value, e.g.
                // "Entidad=&".
                slink = String.Format("api/firma/GetFirmaDocsRel?BBDD={0}&Empresa={1}&Centro={2}&Contrato={3}&Accion={4}&Entidad={5}&Contador={6}&TipoEntidad={7}&TipoDocumento={8}"  ,BBDD, 
                    Empresa, Centro,Contrato,Accion,Entidad,Contador,TipoEntidad,TipoDocumento);

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                HttpResponseMessage response = await client.GetAsync(slink);

                if (response.IsSuccessStatusCode)
                {
                    String res = await response.Content.ReadAsStringAsync();

                    // A body of JSON null yields a null collection, which is returned as is.
                    lstResultado = JsonConvert.DeserializeObject<ObservableCollection<FirmaDocumentoRel>>(res);
                }
                else
                {
                    lstResultado.Add(new FirmaDocumentoRel
                    {
                        Mensaje = "KO" + "-" + "Ha ocurrido un problema inesperado intentando obtener los documentos relacionados de este envío a firma."
                    });
                }

            }
            catch (Exception ex)
            {
                // Leaves a single error item, matching GetFirmaDocs, so callers can treat both
                // lists the same way.
                lstResultado.Clear();
                lstResultado.Add(new FirmaDocumentoRel
                {
                    Mensaje = "KO" + "-" + ex.Message
                });
            }

            return lstResultado;
        }

        /// <summary>
        /// Posts a whole FirmaDocumento as JSON, with BBDD in the query, and returns the
        /// medical-exam record the server sends back.
        /// </summary>
        public async Task<FirmaDocumentoRecMedico> PostObtieneRecMed(string BBDD, FirmaDocumento FirmaDocumento)
        {
            // Created up front so the failure paths have an object to write Mensaje into; on
            // success it is replaced entirely.
            FirmaDocumentoRecMedico lstResult = new FirmaDocumentoRecMedico();
            try
            {
                var uri = "api/firma/PostObtieneRecMed?BBDD=" + BBDD;
                // Every public property of the document is serialized into the body, not just the
                // fields the endpoint needs.
                string json = JsonConvert.SerializeObject(FirmaDocumento);
                var stringContent = new StringContent(json, Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                HttpResponseMessage response = await client.PostAsync(uri,stringContent);

                if (response.IsSuccessStatusCode)
                {
                    String res = await response.Content.ReadAsStringAsync();

                    lstResult = JsonConvert.DeserializeObject<FirmaDocumentoRecMedico>(res);
                }
                else
                {
                    // On failure the returned object is a fresh, otherwise empty record with only
                    // Mensaje set.
                    lstResult.Mensaje = "KO" + "-" + "Ha ocurrido un problema inesperado intentando contactar.";
                }
            }
            catch (Exception ex)
            {
                lstResult.Mensaje = "KO" + "-" + ex.Message;
            }
            return lstResult;
        }

        /// <summary>
        /// Records the accept or reject choice on a medical-exam document and returns the server's
        /// string reply, or a "KO-" message.
        /// </summary>
        public async Task<string> PostEstableceRecMed(string BBDD, int Empresa,
            string IdDoc, bool AceptarSeleccionado, bool RechazarSeleccionado
            , string Usuario, string IP)
        {
            string sresult;
            try
            {
                // Booleans are concatenated through bool.ToString, so they appear as "True" or
                // "False", e.g. "&AceptarSeleccionado=True&RechazarSeleccionado=False".
                string querystring = "?BBDD=" + BBDD + "&Empresa=" + Empresa
                    + "&IdDoc=" + IdDoc + "&AceptarSeleccionado=" + AceptarSeleccionado 
                    + "&RechazarSeleccionado=" + RechazarSeleccionado+ "&Usuario=" + Usuario + "&IP=" + IP;

                // The body is that same query text, serialized as one JSON string literal.
                var stringContent = new StringContent(JsonConvert.SerializeObject(querystring), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // The endpoint path here is PostGuardaRecMed, although the method is named
                // PostEstableceRecMed; the parameters also travel in the URL.
                HttpResponseMessage response = await client.PostAsync("api/firma/PostGuardaRecMed" + querystring, stringContent);

                if (response.IsSuccessStatusCode)
                {
                    String res = await response.Content.ReadAsStringAsync();

                    // The reply is expected to be a JSON string literal such as "\"OK\"". Any
                    // other JSON shape throws and is returned as "KO-" plus the parser message.
                    sresult = JsonConvert.DeserializeObject<String>(res);
                }
                else
                {
                    sresult = "KO" + "-" + "Ha ocurrido un problema inesperado intentando contactar.";
                }
            }
            catch (Exception ex)
            {
                sresult = "KO" + "-" + ex.Message;
            }
            return sresult;
        }

        /// <summary>
        /// Sends the document's identifying details to mark it as viewed and returns the PDF
        /// payload the server replies with. Empresa travels in the query string and the other
        /// values travel in the JSON body.
        /// </summary>
        public async Task<FirmaDocumentoPDF> PostObtieneDocYEstableceVisualizado(string BBDD,int Empresa,  string IDDoc,string FechaInicio
            ,string FechaFin,string Puesto,string CentroCliente,string Descripcion)
        {
            FirmaDocumentoPDF lstResult = new FirmaDocumentoPDF();

            // Only the seven properties assigned below are filled in; any other members of the
            // body object keep their default values.
            FirmaDocumentoVisualizado docVisualizado = new FirmaDocumentoVisualizado();

            try
            {
                docVisualizado.BBDD = BBDD;
                docVisualizado.IDDoc = IDDoc;
                docVisualizado.FechaInicio = FechaInicio;
                docVisualizado.FechaFin = FechaFin;
                docVisualizado.Puesto = Puesto;
                docVisualizado.CentroCliente = CentroCliente;
                docVisualizado.Descripcion = Descripcion;

                var stringContent = new StringContent(JsonConvert.SerializeObject(docVisualizado), 
                    Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // The Empresa int is concatenated straight onto the path, e.g. Empresa=3 gives
                // "api/firma/PostVisualizado?Empresa=3".
                HttpResponseMessage response = await client.PostAsync("api/firma/PostVisualizado?Empresa="+ Empresa, stringContent);

                if (response.IsSuccessStatusCode)
                {
                    String res = await response.Content.ReadAsStringAsync();

                    // A body of JSON null makes the result null, with no Mensaje to check.
                    lstResult = JsonConvert.DeserializeObject<FirmaDocumentoPDF>(res);
                }
                else
                {
                    // As in PostObtieneRecMed, failure returns an empty object whose only set
                    // field is Mensaje.
                    lstResult.Mensaje = "KO" + "-" + "Ha ocurrido un problema inesperado intentando contactar.";
                }
            }
            catch (Exception ex)
            {
                lstResult.Mensaje = "KO" + "-" + ex.Message;
            }
            return lstResult;
        }

        /// <summary>
        /// Marks every document of one submission as viewed, with all values in a single JSON body.
        /// It returns the server's string reply or a "KO-" message.
        /// </summary>
        public async Task<string> PostEstableceTodosVisualizados(string BBDD,int Empresa, int Centro, string Accion, string TipoDocumento, string Contador,
            int Contrato, string Entidad, string TipoEntidad, int RdEmpresa, int RdCentro, bool TraeDocumento = true)
        {
            string sresult;

            FirmaDocumentoTodosVisualizados docVisualizado = new FirmaDocumentoTodosVisualizados();
            try
            {
                docVisualizado.BBDD = BBDD;
                docVisualizado.Empresa = Empresa;
                docVisualizado.Centro = Centro;
                docVisualizado.Accion = Accion;
                docVisualizado.TipoDocumento = TipoDocumento;
                docVisualizado.Contador = Contador;
                docVisualizado.Contrato = Contrato;
                docVisualizado.Entidad = Entidad;
                docVisualizado.TipoEntidad = TipoEntidad;
                docVisualizado.RdEmpresa = RdEmpresa;
                docVisualizado.RdCentro = RdCentro;
                // When the caller leaves it out, TraeDocumento is true, so the body always states
                // the flag explicitly.
                docVisualizado.TraeDocumento = TraeDocumento;

                var uri = "api/firma/PostTodosVisualizados";
                var stringContent = new StringContent(JsonConvert.SerializeObject(docVisualizado), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                HttpResponseMessage response = await client.PostAsync(uri, stringContent);

                if (response.IsSuccessStatusCode)
                {
                    String res = await response.Content.ReadAsStringAsync();

                    sresult= JsonConvert.DeserializeObject<String>(res);
                }
                else
                {
                    sresult = "KO" + "-" + "Ha ocurrido un problema inesperado intentando contactar.";
                }
            }
            catch (Exception ex)
            {
                sresult = "KO" + "-" + ex.Message;
            }
            return sresult;
        }

        /// <summary>
        /// Marks several submissions as viewed in one request. The list is the JSON body and
        /// Trabajador is the only query value.
        /// </summary>
        public async Task<string> PostEstableceTodosEnviosVisualizados(int Trabajador, List<FirmaDocumentoTodosVisualizados> Lista)
        {
            string sresult;

            try
            {
               
                var uri = "api/firma/PostTodosEnviosVisualizados?Trabajador="+ Trabajador;
                // An empty list is sent as "[]" and a null list as "null"; either way the server
                // alone decides what happens.
                var stringContent = new StringContent(JsonConvert.SerializeObject(Lista), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                HttpResponseMessage response = await client.PostAsync(uri, stringContent);

                if (response.IsSuccessStatusCode)
                {
                    String res = await response.Content.ReadAsStringAsync();

                    sresult = JsonConvert.DeserializeObject<String>(res);
                }
                else
                {
                    sresult = "KO" + "-" + "Ha ocurrido un problema inesperado intentando contactar.";
                }
            }
            catch (Exception ex)
            {
                sresult = "KO" + "-" + ex.Message;
            }
            return sresult;
        }

        /// <summary>
        /// Sends one document's accept or reject choice, along with the reason, user, IP and
        /// medical-exam expiry text, as a single JSON body. It returns the server's string reply or
        /// a "KO-" message.
        /// </summary>
        public async Task<string> PostEstableceAceptadoRechazado(string BBDD,int Empresa,int Centro,int Contrato,string Accion,
            string IdDoc, string NumDoc, string Contador,string Entidad,string TipoEntidad,string OpcionSeleccionada
            ,string MotivoSeleccionado,string Usuario,string IP,string FechaVencRecMedico,int CodigoCandidato
            ,int CodigoTrabajador,string RutaArchivo)
        {
            string sresult = "OK";

            try
            {
                FirmaDocumentoAcepRec firmadocacerec = new FirmaDocumentoAcepRec();
                firmadocacerec.BBDD = BBDD;
                firmadocacerec.Empresa = Empresa;
                firmadocacerec.Centro = Centro;
                firmadocacerec.Contrato = Contrato;
                firmadocacerec.Accion = Accion;
                firmadocacerec.IdDoc = IdDoc;
                firmadocacerec.NumDoc = NumDoc;
                firmadocacerec.Contador = Contador;
                firmadocacerec.Entidad = Entidad;
                firmadocacerec.TipoEntidad = TipoEntidad;
                firmadocacerec.OpcionSeleccionada = OpcionSeleccionada;
                firmadocacerec.MotivoSeleccionado = MotivoSeleccionado;
                firmadocacerec.Usuario = Usuario;
                firmadocacerec.IP = IP;
                firmadocacerec.FechaVencRecMedico = FechaVencRecMedico;
                firmadocacerec.CodigoCandidato = CodigoCandidato;
                firmadocacerec.CodigoTrabajador = CodigoTrabajador;
                // RutaArchivo is carried only by this single-document call; the bulk variant below
                // has no such field.
                firmadocacerec.RutaArchivo = RutaArchivo;

                var uri = "api/firma/PostAceptadoRechazado";
                var stringContent = new StringContent(JsonConvert.SerializeObject(firmadocacerec), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                HttpResponseMessage response = await client.PostAsync(uri, stringContent);

                if (response.IsSuccessStatusCode)
                {
                    String res = await response.Content.ReadAsStringAsync();

                    // Every path reassigns sresult, so the "OK" it starts with is never what gets
                    // returned.
                    sresult = JsonConvert.DeserializeObject<String>(res);
                }
                else
                {
                    sresult = "KO" + "-" + "Ha ocurrido un problema inesperado intentando contactar.";
                }
            }
            catch (Exception ex)
            {
                sresult = "KO" + "-" + ex.Message;
            }
            return sresult;
        }

        /// <summary>
        /// Bulk counterpart of PostEstableceAceptadoRechazado: one choice is applied to all
        /// documents of a submission through PostTodosAceptadosRechazados, and TipoDocumento is
        /// added to the body.
        /// </summary>
        public async Task<string> PostEstableceTodosAceptadosRechazados(string BBDD, int Empresa, int Centro, int Contrato, string Accion,
           string IdDoc, string NumDoc, string Contador, string Entidad, string TipoEntidad, string OpcionSeleccionada
           , string MotivoSeleccionado, string Usuario, string TipoDocumento, string IP, string FechaVencRecMedico, 
                   int CodigoCandidato, int CodigoTrabajador)
        {
            string sresult = "OK";

            try
            {
                // The body is a different model from the single-document call,
                // FirmaDocumentoTodosAcepRec, and it is filled from the parameters one by one.
                FirmaDocumentoTodosAcepRec firmadocacerec = new FirmaDocumentoTodosAcepRec();
                firmadocacerec.BBDD = BBDD;
                firmadocacerec.Empresa = Empresa;
                firmadocacerec.Centro = Centro;
                firmadocacerec.TipoDocumento = TipoDocumento;
                firmadocacerec.Contrato = Contrato;
                firmadocacerec.Accion = Accion;
                firmadocacerec.IdDoc = IdDoc;
                firmadocacerec.Contador = Contador;
                firmadocacerec.Entidad = Entidad;
                firmadocacerec.TipoEntidad = TipoEntidad;
                firmadocacerec.OpcionSeleccionada = OpcionSeleccionada;
                firmadocacerec.MotivoSeleccionado = MotivoSeleccionado;
                firmadocacerec.Usuario = Usuario;
                firmadocacerec.IP = IP;
                firmadocacerec.FechaVencRecMedico = FechaVencRecMedico; 
                firmadocacerec.CodigoCandidato = CodigoCandidato;
                firmadocacerec.CodigoTrabajador = CodigoTrabajador;

                var uri = "api/firma/PostTodosAceptadosRechazados";
                var stringContent = new StringContent(JsonConvert.SerializeObject(firmadocacerec), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                HttpResponseMessage response = await client.PostAsync(uri, stringContent);

                if (response.IsSuccessStatusCode)
                {
                    String res = await response.Content.ReadAsStringAsync();

                    sresult = JsonConvert.DeserializeObject<String>(res);
                }
                else
                {
                    sresult = "KO" + "-" + "Ha ocurrido un problema inesperado intentando contactar.";
                }
            }
            catch (Exception ex)
            {
                sresult = "KO" + "-" + ex.Message;
            }
            return sresult;
        }

        /// <summary>
        /// Submits a signature for a document together with its related documents. The certificate
        /// password and the signing PIN go in the JSON body, never in the URL; only BBDD is in the
        /// query string.
        /// </summary>
        public async Task<string> PostFirmaDocumento(string BBDD, int Empresa, int Centro,int EmpresaAcciones,int CentroAcciones,
            int Contrato, string Accion, int Contador, string Entidad, string TipoEntidad,
            string Usuario,  string TipoDocumento, 
            string FechaInicio, string FechaFin, string PwdCertificadoPFX, string PINFirma,
            string Puesto, string IP,int CodigoCandidato,int CodigoTrabajador,
            List<FirmaDocumentoRel> ListFirmaDocsRel)
        {
            // This default is overwritten on every path through the try, so callers only ever see
            // the server reply or one of the "KO-" messages below.
            string sresult = "KO-Ha ocurrido un imprevisto. Inténtalo de nuevo, más tarde";

            try
            {
                FirmaDocumentoEnvio firmadocenv = new FirmaDocumentoEnvio();
                firmadocenv.EmpresaAcciones = EmpresaAcciones;
                firmadocenv.CentroAcciones = CentroAcciones;
                // Parameter names differ from the body names. Empresa becomes EmpresaTrabajador,
                // Centro becomes CentroDocAnexado, CodigoCandidato becomes Candidato and
                // CodigoTrabajador becomes Trabajador, so a call with Empresa=5 sends
                // "EmpresaTrabajador":5.
                firmadocenv.EmpresaTrabajador = Empresa;
                firmadocenv.CentroDocAnexado = Centro;
                firmadocenv.Accion = Accion;
                firmadocenv.Candidato = CodigoCandidato;
                firmadocenv.Contador = Contador;
                firmadocenv.Contrato = Contrato;
                firmadocenv.Entidad = Entidad;
                firmadocenv.FechaFin = FechaFin;
                firmadocenv.FechaInicio = FechaInicio;
                firmadocenv.PwdCertificadoPFX = PwdCertificadoPFX;
                firmadocenv.IP = IP;
                firmadocenv.PINFirma = PINFirma;
                firmadocenv.Puesto = Puesto;
                firmadocenv.TipoDocumento = TipoDocumento;
                firmadocenv.TipoEntidad = TipoEntidad;
                firmadocenv.Trabajador = CodigoTrabajador;
                firmadocenv.Usuario = Usuario;
                // The related-document list, typically the one GetFirmaDocsRel returned, is
                // serialized inline as part of the same body.
                firmadocenv.ListFirmaDocsRel = ListFirmaDocsRel;

                var uri = "api/firma/PostFirmaDocumento?BBDD=" + BBDD;
                var stringContent = new StringContent(JsonConvert.SerializeObject(firmadocenv), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                HttpResponseMessage response = await client.PostAsync(uri, stringContent);

                if (response.IsSuccessStatusCode)
                {
                    String res = await response.Content.ReadAsStringAsync();

                    sresult = JsonConvert.DeserializeObject<String>(res);
                }
                else
                {
                    sresult = "KO" + "-" + "Ha ocurrido un problema inesperado intentando contactar.";
                }
            }
            catch (Exception ex)
            {
                sresult = "KO" + "-" + ex.Message;
            }
            return sresult;
        }

        /// <summary>
        /// Answers true only when the server replies with exactly the JSON string "S". A "KO"
        /// reply, any other text, a non-success status and any exception all give false. False
        /// therefore does not tell "nothing pending" apart from an error.
        /// </summary>
        public async Task<Boolean> GetHayDocumentosPendientesFirma(string BBDD, int Empresa, int Trabajador)
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                      "Bearer", _settingsService.TokenAcceso
                    );
                // BBDD, Empresa and Trabajador are concatenated into the query string without
                // escaping, the same way as GetFirmaDocs.
                HttpResponseMessage response = await client.GetAsync("api/firma/GetHayDocumentosPendientesFirma?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Trabajador=" + Trabajador);

                if (response.IsSuccessStatusCode)
                {
                    String res = await response.Content.ReadAsStringAsync();

                    // A body of JSON null makes sres null; the StartsWith call then throws, and
                    // the catch turns that into false.
                    string sres = JsonConvert.DeserializeObject<String>(res);

                    if (sres.StartsWith("KO"))
                    {
                        return false;
                    }
                    else
                    {
                        // The comparison is exact and case-sensitive, so "s", "N" or "" all come
                        // back false.
                        return (sres == "S" ? true : false);
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
