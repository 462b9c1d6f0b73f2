/*
 * Wraps a backend HTTP API for leave requests, their approvers and attached documents, with one
 * async method per endpoint under api/solicitudesvacaciones. The constructor builds a single
 * HttpClient from the configured backend URL and the settings service. Each method then resets the
 * Bearer header from the current TokenAcceso, puts a database value (BBDD, from settings or passed
 * in) and its other parameters into the query string, sends a GET or POST, and deserializes the
 * JSON reply with Newtonsoft. Exceptions raised inside a method's try are caught and turned into a
 * fallback value: an empty collection, a new object, -1, false, an empty string or a message
 * starting with "KO-". All calls share the one client and its default headers.
 */
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;

namespace EvvoVan.Services.Data
{
    /// <summary>
    /// Stateless apart from the two fields below, so one instance can serve any number of calls,
    /// which all go through the same HttpClient.
    /// </summary>
    class DataSolicitudesVacaciones : IDataSolicitudesVacaciones
    {
        /// <summary>
        /// Set once in the constructor and read on every call for BBDD and TokenAcceso, so a
        /// changed token or database in the settings is picked up by the next request without
        /// rebuilding this object.
        /// </summary>
        SettingsService _settingsService;
        /// <summary>
        /// Created per instance and kept for its whole lifetime; its BaseAddress is fixed in the
        /// constructor, while its Authorization default header is overwritten by every method.
        /// </summary>
        System.Net.Http.HttpClient client;

        /// <summary>
        /// The whole setup runs inside one try with an empty catch, so construction never throws;
        /// if a step fails, the fields assigned before it keep their values and the later ones stay
        /// unset.
        /// </summary>
        public DataSolicitudesVacaciones()
        {
            try
            {
                // Created first, so the client exists even if reading settings or configuration
                // fails further down.
                client = new System.Net.Http.HttpClient();
                // The explicit cast means the object exposed by App.miMainPage.SettingsService
                // must be a SettingsService; any other type throws here, and the catch below
                // swallows it.
                _settingsService = (SettingsService)App.miMainPage.SettingsService;
                // Binds the "Settings" section of the app configuration to AppSettings;
                // GetRequiredSection throws if that section is absent, which again ends setup
                // early.
                AppSettings AppSettings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();
                // The trailing slash matters: relative paths such as
                // "api/solicitudesvacaciones/..." are resolved against the base, and without it
                // the last segment of a base path would be replaced instead of kept.
                client.BaseAddress = new Uri(AppSettings.APIBackendUrl + "/");
                // Sets an initial token, but each method sets the header again before sending, so
                // this value matters only until the first call.
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Fetches a count from GetNumITContraPeriodo for one contract and date range; the dates go
        /// into the query exactly as the caller formatted them. Returns -1 when the request, the
        /// status or the parsing fails, which callers can tell apart from a real count of 0.
        /// </summary>
        public async Task<int> GetNumITContraPeriodo(int empresa, int sucursal, int contrato, string fechaDesde, string fechaHasta)
        {
            // Read before the try, so an exception here (for example if the settings service was
            // never set) reaches the caller instead of turning into -1; the other methods follow
            // the same pattern.
            int BBDD = _settingsService.BBDD;
            try
            {
                // Refreshed on every call so that a token renewed in the settings after
                // construction is sent; because it is a default header of the shared client, the
                // last value written applies to all requests sent afterwards.
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // GetStringAsync throws on a non-success status code, so an HTTP error lands in
                // the catch and yields -1 just like a network failure.
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetNumITContraPeriodo" +
                                                            $"?BBDD={BBDD}&Empresa={empresa}&Sucursal={sucursal}&Contrato={contrato}" +
                                                            $"&fechaDesde={fechaDesde}&fechaHasta={fechaHasta}");
                // The body must be a bare JSON number, for example 3; any other shape throws and
                // returns -1.
                return JsonConvert.DeserializeObject<int>(json);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Lists leave requests for one worker, filtered by date range, request type and status; an
        /// optional CancellationTokenSource lets the caller abort the download. The collection
        /// starts empty and is replaced only if both the download and the parse succeed, so any
        /// failure or cancellation returns an empty collection.
        /// </summary>
        public async Task<ObservableCollection<SolicitudVacaciones>> GetSolicitudesVacaciones(int empresa, int trabajador, string fechaDesde, string fechaHasta, string tipoSolicitud, string tipoEstado, System.Threading.CancellationTokenSource tokenSource = null)
        {
            ObservableCollection<SolicitudVacaciones> collectionSolicitudes = new ObservableCollection<SolicitudVacaciones>();
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // tokenSource?.Token is a nullable token; ?? turns a missing source into
                // CancellationToken.None, so a null tokenSource means the request cannot be
                // cancelled. A cancelled request throws, and the catch below swallows it.
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetSolicitudesVacaciones" +
                                                                $"?BBDD={BBDD}&empresa={empresa}&trabajador={trabajador}" +
                                                                $"&fechaDesde={fechaDesde}&fechaHasta={fechaHasta}" +
                                                                $"&tipoSolicitud={tipoSolicitud}&tipoEstado={tipoEstado}", tokenSource?.Token ?? System.Threading.CancellationToken.None);
                // Parsing runs on a thread-pool thread so a large list does not block the calling
                // context; Newtonsoft turns a body of JSON null into a null collection, so a null
                // result is possible here.
                collectionSolicitudes = await Task.Run(() =>
                {
                    return JsonConvert.DeserializeObject<ObservableCollection<SolicitudVacaciones>>(json);
                });
            }
            catch (Exception)
            {
            }
            // Returns either the parsed list or the empty collection created at the top; callers
            // get no signal about which one they have.
            return collectionSolicitudes;
        }

        /// <summary>
        /// Same pattern as GetSolicitudesVacaciones, but for the requests an approver can act on,
        /// keyed by usuario and an optional company, branch, client, client centre and worker.
        /// Numeric filters default to 0 and text filters to "", and these defaults are sent as they
        /// are, so the backend decides what 0 or an empty value means.
        /// </summary>
        public async Task<ObservableCollection<SolicitudVacaciones>> GetSolicitudesVacacionesAutorizar(string usuario, int empresa, int sucursal = 0, int cliente = 0, int cencli = 0, int trabajador = 0, string fechaDesde = "", string fechaHasta = "", string tipoSolicitud = "", string tipoEstado = "", System.Threading.CancellationTokenSource tokenSource = null)
        {
            ObservableCollection<SolicitudVacaciones> collectionSolicitudes = new ObservableCollection<SolicitudVacaciones>();
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // Every filter is written into the query, including the defaults; an empty string
                // produces a key with no value, for example &tipoEstado= .
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetSolicitudesVacacionesAutorizar" +
                                                                $"?BBDD={BBDD}&usuario={usuario}&empresa={empresa}&sucursal={sucursal}&cliente={cliente}&cencli={cencli}&trabajador={trabajador}" +
                                                                $"&fechaDesde={fechaDesde}&fechaHasta={fechaHasta}" +
                                                                $"&tipoSolicitud={tipoSolicitud}&tipoEstado={tipoEstado}", tokenSource?.Token ?? System.Threading.CancellationToken.None);
                collectionSolicitudes = await Task.Run(() =>
                {
                    return JsonConvert.DeserializeObject<ObservableCollection<SolicitudVacaciones>>(json);
                });
            }
            catch (Exception)
            {
            }
            return collectionSolicitudes;
        }

        /// <summary>
        /// Loads the request-type list; bTodos is sent as its .NET string form, True or False, and
        /// its meaning is up to the endpoint.
        /// </summary>
        public async Task<ObservableCollection<ClaseGenerica>> GetTiposSolicitud(bool bTodos = false, System.Threading.CancellationTokenSource tokenSource = null)
        {
            ObservableCollection<ClaseGenerica> collectionClaseGenerica = new ObservableCollection<ClaseGenerica>();
            string json;
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // Chooses between two overloads instead of using ?? like the other methods; both
                // send the same URL and differ only in whether a token can cancel the request.
                if (tokenSource == null)
                    json = await client.GetStringAsync($"api/solicitudesvacaciones/GetTiposSolicitud?BBDD={BBDD}&bTodos={bTodos}");
                else
                    json = await client.GetStringAsync($"api/solicitudesvacaciones/GetTiposSolicitud?BBDD={BBDD}&bTodos={bTodos}", tokenSource.Token);
                collectionClaseGenerica = await Task.Run(() =>
                {
                    return JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(json);
                });
            }
            catch (Exception)
            {
            }
            return collectionClaseGenerica;
        }

        /// <summary>
        /// Loads the list of request statuses for the current database, with optional cancellation;
        /// any failure returns an empty collection.
        /// </summary>
        public async Task<ObservableCollection<ClaseGenerica>> GetTiposEstado(System.Threading.CancellationTokenSource tokenSource = null)
        {
            ObservableCollection<ClaseGenerica> collectionClaseGenerica = new ObservableCollection<ClaseGenerica>();
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // Only BBDD is sent, so the list depends on the database in the settings at the
                // time of the call.
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetTiposEstado?BBDD={BBDD}", tokenSource?.Token ?? System.Threading.CancellationToken.None);
                collectionClaseGenerica = await Task.Run(() =>
                {
                    return JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(json);
                });
            }
            catch (Exception)
            {
            }
            return collectionClaseGenerica;
        }

        /// <summary>
        /// Loads the permit types with no cancellation option; the parse still runs on the thread
        /// pool, and any failure returns an empty collection.
        /// </summary>
        public async Task<ObservableCollection<TipoPermiso>> GetTiposPermiso()
        {
            ObservableCollection<TipoPermiso> collectionClaseGenerica = new ObservableCollection<TipoPermiso>();
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetTiposPermiso?BBDD={BBDD}");
                collectionClaseGenerica = await Task.Run(() =>
                {
                    return JsonConvert.DeserializeObject<ObservableCollection<TipoPermiso>>(json);
                });
            }
            catch (Exception)
            {
            }
            return collectionClaseGenerica;
        }

        /// <summary>
        /// Fetches one request identified by company, centre and code, with empresa and centro
        /// taken as short. Unlike the list methods, failure does not return an empty object but the
        /// result of the string constructor described below.
        /// </summary>
        public async Task<SolicitudVacaciones> GetSolicitud(short empresa, short centro, int codigo)
        {
            SolicitudVacaciones solicitud;
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetSolicitud?BBDD={BBDD}&Empresa={empresa}&Centro={centro}&Codigo={codigo}");
                solicitud = JsonConvert.DeserializeObject<SolicitudVacaciones>(json);
            }
            catch (Exception e)
            {
                // The exception message is handed to the SolicitudVacaciones constructor that
                // takes a string, so callers receive an object built from the error text instead
                // of null.
                solicitud = new SolicitudVacaciones(e.Message);
            }
            return solicitud;
        }

        /// <summary>
        /// Reads the worker's IRPF percentage as a decimal; the body must be a bare JSON number.
        /// </summary>
        public async Task<decimal> GetPorcentajeIRPFTrabajador(int empresa, int trabajador)
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetPorcentajeIRPFTrabajador?BBDD={BBDD}&Empresa={empresa}&Trabajador={trabajador}");
                return JsonConvert.DeserializeObject<decimal>(json);
            }
            catch (Exception)
            {
                // -1 marks failure; callers need to test for it before using the value as a
                // percentage.
                return -1;
            }
        }

        /// <summary>
        /// Asks whether the worker already has IRPF requests pending; the reply must be a bare JSON
        /// true or false.
        /// </summary>
        public async Task<bool> GetExistenSolicitudesIRPFPendientes(int empresa, int trabajador)
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetExistenSolicitudesIRPFPendientes?BBDD={BBDD}&Empresa={empresa}&Trabajador={trabajador}");
                return JsonConvert.DeserializeObject<bool>(json);
            }
            catch (Exception)
            {
                // Failure returns false, so an unreachable backend reads the same as having no
                // pending requests.
                return false;
            }
        }

        /// <summary>
        /// Sends the whole request as JSON in the POST body and returns the server's reply string
        /// as it is. On a non-success status, or on any exception, it returns a message starting
        /// with "KO-", so callers check the prefix to detect failure.
        /// </summary>
        public async Task<string> InsertSolicitud(SolicitudVacaciones solicitud)
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                var json = JsonConvert.SerializeObject(solicitud);
                // UTF-8 with the application/json media type, so accented text in the request
                // reaches the server unchanged.
                System.Net.Http.HttpContent postContent = new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // PostAsync does not throw on an error status, which is why the status is checked
                // explicitly below instead of relying on the catch.
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.PostAsync($"api/solicitudesvacaciones/PostInsertSolicitud?BBDD={BBDD}", postContent);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    // The reply is expected to be a JSON string literal; a body that is not a
                    // string makes this throw and yields "KO-" plus the exception message.
                    return JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                }
                // Reached when the server answered with a non-success status; the body is not read
                // in this case.
                return "KO-Ha ocurrido un problema inesperado al intentar insertar la solicitud.";
            }
            catch (Exception e)
            {
                return "KO-" + e.Message;
            }
        }

        /// <summary>
        /// Posts the modified request and returns true only if the server replied with the exact
        /// JSON string "OK"; any other text, an error status or an exception all return false.
        /// </summary>
        public async Task<bool> UpdateSolicitud(SolicitudVacaciones solicitud)
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                var json = JsonConvert.SerializeObject(solicitud);
                System.Net.Http.HttpContent postContent = new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.PostAsync($"api/solicitudesvacaciones/PostUpdateSolicitud?BBDD={BBDD}", postContent);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    string msg = JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                    // The comparison is exact and case-sensitive, so a reply such as "ok" or "OK "
                    // counts as failure.
                    if (msg == "OK")
                        return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Changes a request's status on behalf of a user, sending the request in the body and the
        /// user, user code, IP, PIN, device and optional password in the query. It returns true
        /// only for the reply "OK", as in UpdateSolicitud.
        /// </summary>
        public async Task<bool> UpdateEstadoSolicitud(string Usuario, string CodigoUsuario, string IP, string PIN, string Dispositivo, SolicitudVacaciones solicitud, string Contraseña = "")
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                var json = JsonConvert.SerializeObject(solicitud);
                System.Net.Http.HttpContent postContent = new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // Unlike most methods here, BBDD is zero-padded to three digits, for example 7
                // becomes "007" and 12 becomes "012"; only Contraseña goes through
                // Uri.EscapeDataString, after a null becomes "", so characters such as & or = stay
                // inside that value.
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.PostAsync($"api/solicitudesvacaciones/PostUpdateEstadoSolicitud?BBDD={BBDD.ToString().PadLeft(3, '0')}" +
                                                                                                    $"&usuario={Usuario}&codigousuario={CodigoUsuario}&ip={IP}&PIN={PIN}&DispositivoNavegador={Dispositivo}&contraseña={Uri.EscapeDataString(Contraseña ?? "")}", postContent);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    string msg = JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                    if (msg == "OK")
                        return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes a request by posting it whole to PostDeleteSolicitud; true only when the server
        /// answers "OK".
        /// </summary>
        public async Task<bool> DeleteSolicitud(SolicitudVacaciones solicitud)
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                var json = JsonConvert.SerializeObject(solicitud);
                System.Net.Http.HttpContent postContent = new System.Net.Http.StringContent(json, Encoding.UTF8,
                                                                                         "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.PostAsync($"api/solicitudesvacaciones/PostDeleteSolicitud?BBDD={BBDD}", postContent);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    string msg = JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                    if (msg == "OK")
                        return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Cancels a request identified by company, centre and number. Like InsertSolicitud it
        /// returns the server's message, or a "KO-" text on an error status or an exception.
        /// </summary>
        public async Task<string> AnularSolicitud(int Empresa, int Centro, int Solicitud)
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // The POST has no body (null content); everything the endpoint needs travels in
                // the query string.
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.PostAsync($"api/solicitudesvacaciones/PostAnularSolicitud?BBDD={BBDD}" +
                                                                                                    $"&empresa={Empresa}&centro={Centro}&codigo={Solicitud}", null);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                }
                return "KO-Ha ocurrido un problema inesperado al intentar anular la solicitud.";
            }
            catch (Exception e)
            {
                return "KO-" + e.Message;
            }
        }

        /// <summary>
        /// Posts the request so the backend can record its approvers; returns true only for the
        /// reply "OK".
        /// </summary>
        public async Task<bool> InsertAutorizadores(SolicitudVacaciones solicitud)
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                var json = JsonConvert.SerializeObject(solicitud);
                System.Net.Http.HttpContent postContent = new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // BBDD is padded to three digits here as well, for example 5 becomes "005".
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.PostAsync($"api/solicitudesvacaciones/PostInsertAutorizadores?BBDD={BBDD.ToString().PadLeft(3, '0')}", postContent);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    string msg = JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                    if (msg == "OK")
                        return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Records one approver's decision on a request: status, approver identity, the request's
        /// company, centre and number, remarks and the compartir flag. Returns true only when the
        /// server replies "OK".
        /// </summary>
        public async Task<bool> UpdateAutorizador(string estado, string usuario, string codigoUsuario, int empresa, int centro, int numSolicitud, string observaciones, bool compartir)
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // Only observaciones is escaped, so free text with spaces, & or = arrives intact;
                // compartir is written as True or False, and BBDD is padded to three digits.
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.PostAsync($"api/solicitudesvacaciones/PostUpdateAutorizador?BBDD={BBDD.ToString().PadLeft(3, '0')}" +
                                                                                                    $"&estado={estado}&usuario={usuario}&codigousuario={codigoUsuario}&empresaSolicitud={empresa}&centroSolicitud={centro}&numSolicitud={numSolicitud}&observaciones={Uri.EscapeDataString(observaciones ?? "")}&compartir={compartir}", null);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    string msg = JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                    if (msg == "OK")
                        return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads the supporting documents of a request as Documento objects; any failure
        /// returns an empty collection.
        /// </summary>
        public async Task<ObservableCollection<Documento>> GetJustificante(int Empresa, int Sucursal, int Solicitud, int Trabajador)
        {
            ObservableCollection<Documento> documentosCollection = new ObservableCollection<Documento>();
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetJustificantes?BBDD={BBDD}&Empresa={Empresa}&Sucursal={Sucursal}&Solicitud={Solicitud}&Trabajador={Trabajador}");
                // Parsed on the calling context, not through Task.Run as the list methods above
                // do.
                documentosCollection = JsonConvert.DeserializeObject<ObservableCollection<Documento>>(json);
            }
            catch (Exception)
            {
            }
            return documentosCollection;

        }

        /// <summary>
        /// Replaces the supporting documents of a request by posting the whole collection as JSON;
        /// returns the server's message or a "KO-" text.
        /// </summary>
        public async Task<string> UpdateJustificantes(int Empresa, int Sucursal, int Solicitud, ObservableCollection<Documento> justificantes)
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                var json = JsonConvert.SerializeObject(justificantes);
                System.Net.Http.HttpContent postContent = new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.PostAsync($"api/solicitudesvacaciones/PostUpdateJustificantes?BBDD={BBDD}" +
                                                                                                    $"&Empresa={Empresa}&Sucursal={Sucursal}&Solicitud={Solicitud}", postContent);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                }
                // Reached only on a non-success status; exceptions take the catch branch and
                // return their own message instead.
                return "KO-No se han podido actualizar los justificantes.";
            }
            catch (Exception e)
            {
                return "KO-" + e.Message;
            }
        }

        /// <summary>
        /// Downloads the documents attached to a bank-account (IBAN) change request; failure
        /// returns an empty collection.
        /// </summary>
        public async Task<ObservableCollection<Documento>> GetDocuCambioIBAN(int Empresa, int Sucursal, int Solicitud, int Trabajador)
        {
            ObservableCollection<Documento> documentosCollection = new ObservableCollection<Documento>();
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetDocuCambioIBAN?BBDD={BBDD}&Empresa={Empresa}&Sucursal={Sucursal}&Solicitud={Solicitud}&Trabajador={Trabajador}");
                documentosCollection = JsonConvert.DeserializeObject<ObservableCollection<Documento>>(json);
            }
            catch (Exception)
            {
            }
            return documentosCollection;
        }

        /// <summary>
        /// Uploads the documents for an IBAN change, sending the worker in the query along with
        /// company, branch and request number, and returns the server's message or a "KO-" text.
        /// </summary>
        public async Task<string> InsertDocuCambioIBAN(int Empresa, int Sucursal, int Solicitud, int Trabajador, ObservableCollection<Documento> documentos)
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                var json = JsonConvert.SerializeObject(documentos);
                System.Net.Http.HttpContent postContent = new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.PostAsync($"api/solicitudesvacaciones/PostInsertDocuCambioIBAN?BBDD={BBDD}" +
                                                                                                    $"&Empresa={Empresa}&Sucursal={Sucursal}&Solicitud={Solicitud}&Trabajador={Trabajador}", postContent);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                }
                // On a non-success status this method returns the same text as
                // UpdateJustificantes, so the message alone does not show which of the two calls
                // failed.
                return "KO-No se han podido actualizar los justificantes.";
            }
            catch (Exception e)
            {
                return "KO-" + e.Message;
            }
        }

        /// <summary>
        /// Reads a string value for the contract's collective agreement; failure returns "".
        /// </summary>
        public async Task<string> GetTipoDiasVacacionesConvenio(int Empresa, int Sucursal, int Contrato)
        {
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetTipoDiasVacacionesConvenio?BBDD={BBDD}&Empresa={Empresa}&Sucursal={Sucursal}&Contrato={Contrato}");
                return JsonConvert.DeserializeObject<string>(json);
            }
            catch (Exception)
            {
                // An empty string is the failure marker, so callers cannot tell it from an empty
                // value sent by the server.
                return "";
            }
        }

        /// <summary>
        /// Fetches the holiday totals for a contract and year as an int array; the meaning of each
        /// position is set by the endpoint, not by this code.
        /// </summary>
        public async Task<int[]> GetTotalesVacaciones(int Empresa, int Sucursal, int Contrato, int Ejercicio)
        {
            // Starts as an empty array so that callers get an array and not null when the request
            // fails.
            int[] TotalesVacaciones = new int[] { };
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetTotalesVacaciones?BBDD={BBDD}&Empresa={Empresa}&Sucursal={Sucursal}&Contrato={Contrato}&Ejercicio={Ejercicio}");
                // Newtonsoft turns a body of JSON null into a null array, so a null result is
                // still possible on success.
                TotalesVacaciones = JsonConvert.DeserializeObject<int[]>(json);
            }
            catch (Exception)
            {
                TotalesVacaciones = new int[] { };
            }
            return TotalesVacaciones;
        }

        /// <summary>
        /// Reads the notification types for a worker; unlike most methods, the database value comes
        /// in as a string parameter and the settings' BBDD is not used. Returns the server's string
        /// or a "KO-" text.
        /// </summary>
        public async Task<string> GetTiposNotificacion(string BBDD, int Empresa, int Trabajador)
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // GetAsync does not throw on an error status, so failure is read from
                // IsSuccessStatusCode; this gives the fixed message below, while a network or
                // parsing error gives "KO-" plus the exception text.
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.GetAsync($"api/solicitudesvacaciones/GetTiposNotificacion?BBDD={BBDD}&Empresa={Empresa}&Trabajador={Trabajador}");
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                }
                return "KO-Ha ocurrido un problema inesperado al cargar los tipos de comunicación para la solicitud.";
            }
            catch (Exception e)
            {
                return "KO-" + e.Message; ;
            }
        }

        /// <summary>
        /// Asks whether the given user is the last approver of a request, with the database passed
        /// in as a string. The answer is the server's string, or a "KO-" text on failure, so
        /// callers must check the prefix before interpreting it.
        /// </summary>
        public async Task<string> GetEsUltimoAutorizador(string BBDD, int Empresa, string Usuario, string CodigoUsuario, int EmpresaSolicitud, int CentroSolicitud, int NumSolicitud)
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.GetAsync($"api/solicitudesvacaciones/GetEsUltimoAutorizador?BBDD={BBDD}&Empresa={Empresa}&Usuario={Usuario}&CodigoUsuario={CodigoUsuario}&EmpresaSolicitud={EmpresaSolicitud}&CentroSolicitud={CentroSolicitud}&NumSolicitud={NumSolicitud}");
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                }
                return "KO-Ha ocurrido un problema inesperado al comprobar el estado de los autorizadores.";
            }
            catch (Exception e)
            {
                return "KO-" + e.Message; ;
            }
        }

        /// <summary>
        /// Resolves the NET4 user linked to a user code within a company and database, both given
        /// by the caller; returns the server's string or a "KO-" message.
        /// </summary>
        public async Task<string> GetUsuarioAutorizadorNET4(string BBDD, int Empresa, string CodigoUsuario)
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                System.Net.Http.HttpResponseMessage httpResponseMessage = await client.GetAsync($"api/solicitudesvacaciones/GetUsuarioAutorizadorNET4?BBDD={BBDD}&Empresa={Empresa}&codigousuario={CodigoUsuario}");
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var jsonResponseMessage = await httpResponseMessage.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<string>(jsonResponseMessage);
                }
                return "KO-Ha ocurrido un problema inesperado al obtener el usuario de net4.";
            }
            catch (Exception e)
            {
                return "KO-" + e.Message; ;
            }
        }

        /// <summary>
        /// Lists the companies a user may access in a given module; the parse runs on the thread
        /// pool, and any failure returns an empty collection.
        /// </summary>
        public async Task<ObservableCollection<ClaseGenerica>> GetEmpresasConPermiso(string usuario, string codigoUsuario, string empresaUsuario, string modulo)
        {
            ObservableCollection<ClaseGenerica> collectionClaseGenerica = new ObservableCollection<ClaseGenerica>();
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // The padded three-digit BBDD is used, as in the other permission and approver
                // calls; user values are put into the query without escaping.
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetEmpresasConPermiso?BBDD={BBDD.ToString().PadLeft(3, '0')}" +
                                                        $"&usuario={usuario}&codigousuario={codigoUsuario}&empresausuario={empresaUsuario}&modulo={modulo}");
                collectionClaseGenerica = await Task.Run(() =>
                {
                    return JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(json);
                });
            }
            catch (Exception)
            {
            }
            return collectionClaseGenerica;
        }

        /// <summary>
        /// Same as GetEmpresasConPermiso, narrowed to the centres of one company, passed as
        /// empresa.
        /// </summary>
        public async Task<ObservableCollection<ClaseGenerica>> GetCentrosConPermiso(string usuario, string codigoUsuario, string empresaUsuario, string modulo, int empresa)
        {
            ObservableCollection<ClaseGenerica> collectionClaseGenerica = new ObservableCollection<ClaseGenerica>();
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetCentrosConPermiso?BBDD={BBDD.ToString().PadLeft(3, '0')}" +
                                                        $"&usuario={usuario}&codigousuario={codigoUsuario}&empresausuario={empresaUsuario}&modulo={modulo}&empresa={empresa}");
                collectionClaseGenerica = await Task.Run(() =>
                {
                    return JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(json);
                });
            }
            catch (Exception)
            {
            }
            return collectionClaseGenerica;
        }

        /// <summary>
        /// Fetches contract details for a worker. On failure it returns a Contrato built by its
        /// parameterless constructor, so the caller receives an object whose fields hold only that
        /// constructor's values, not null.
        /// </summary>
        public async Task<Contrato> GetDatosContrato(int empresa, int centro, int contrato, int trabajador)
        {
            // This default instance is returned unchanged if the download or the parse throws.
            Contrato datosContrato = new Contrato();
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetDatosContrato?BBDD={BBDD}&empresa={empresa}&centro={centro}&contrato={contrato}&trabajador={trabajador}");
                datosContrato = await Task.Run(() =>
                {
                    return JsonConvert.DeserializeObject<Contrato>(json);
                });
            }
            catch (Exception)
            {
            }
            return datosContrato;
        }

        /// <summary>
        /// Loads the approvers assigned to a request; any failure returns an empty collection.
        /// </summary>
        public async Task<ObservableCollection<AutorizadorVacaciones>> GetDatosAutorizadores(int empresa, int centro, int solicitud)
        {
            ObservableCollection<AutorizadorVacaciones> datosContrato = new ObservableCollection<AutorizadorVacaciones>();
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetDatosAutorizadores?BBDD={BBDD}&empresa={empresa}&centro={centro}&solicitud={solicitud}");
                datosContrato = await Task.Run(() =>
                {
                    return JsonConvert.DeserializeObject<ObservableCollection<AutorizadorVacaciones>>(json);
                });
            }
            catch (Exception)
            {
            }
            return datosContrato;
        }

        /// <summary>
        /// Reads the contract's end year as a string, starting from "" so that failure returns an
        /// empty string.
        /// </summary>
        public async Task<string> GetAnhoFinContrato(int empresa, int centro, int contrato)
        {
            string res = "";
            int BBDD = _settingsService.BBDD;
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var json = await client.GetStringAsync($"api/solicitudesvacaciones/GetAnhoFinContrato?BBDD={BBDD}&empresa={empresa}&centro={centro}&contrato={contrato}");
                res = await Task.Run(() =>
                {
                    // The reply must be a JSON string literal; a bare number such as 2025 would
                    // make this throw and leave res as "".
                    return JsonConvert.DeserializeObject<string>(json);
                });
            }
            catch (Exception)
            {
            }
            return res;
        }
    }
}
