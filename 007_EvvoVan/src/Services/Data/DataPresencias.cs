using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvvoVan.Models;
using Newtonsoft.Json;
using EvvoVan.Services.Interfaces;
using static EvvoVan.MauiProgram;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.DependencyInjection;
using System.Text;
using System.Globalization;
using Microsoft.Extensions.Configuration;

namespace EvvoVan.Services.Data
{
    /// <summary>
    /// Wraps the presencias endpoints of the back-end web service. Every public method catches its
    /// own exceptions and reports failure in the value it returns, so callers never see an
    /// exception from this class. String results carry errors as text beginning with "KO-". List
    /// results carry an error as a single element built from a "KO-" message. Object results carry
    /// an error as an instance built with the message constructor. GetPresencias and
    /// GetTextoRegistroHoras are exceptions to this rule.
    /// </summary>
    public class DataPresencias : IDataPresencias
    {

        /// <summary>
        /// Read in the constructor, and read again directly by GetPresencias,
        /// PostRegistroPresenciaVisualizada, PostPDFTodasPresencias and PostValidaFirmaPresencia
        /// for BBDD and Usuario. If the constructor failed before assigning it, those methods hit a
        /// null reference and return their usual failure value.
        /// </summary>
        private SettingsService _settingsService;

        /// <summary>
        /// One HttpClient per instance, shared by every call. Each method rewrites its default
        /// Authorization header before sending, so the header always carries the token current at
        /// call time rather than the one from construction.
        /// </summary>
        HttpClient client;
        /// <summary>
        /// Builds the client from the "Settings" configuration section and the main page's settings
        /// service. Any failure here is swallowed, so the object can still be created with client
        /// or _settingsService left unset. Later calls then fail inside their own try blocks and
        /// return their failure value.
        /// </summary>
        public DataPresencias()
        {
            try
            {
                //UP330276 -- 02/12/21
                client = new HttpClient();
                // The cast requires the main page's SettingsService to be a SettingsService. If it
                // is not, the cast throws, and the base address and header below are never set.
                _settingsService = (SettingsService)App.miMainPage.SettingsService;
                // GetRequiredSection throws when "Settings" is absent. That exception is swallowed
                // by the catch below.
                var appsettings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();
                // The trailing "/" makes the relative paths used by each method ("api/...") append
                // to the configured URL instead of replacing its last segment.
                client.BaseAddress = new Uri(appsettings.APIBackendUrl + "/");
                //UPFAL331149
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Consulta lista de contratos activos por BBDD, empresa, trabajador y tipo (1: Contrato del trabajador, 2: Contrato de Rangos)
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Trabajador">Trabajador: Trabajador del que se van a recuperar los datos.</param>
        /// <param name="Tipo">Tipo: 1 Presencias contrato del trabajador. 2 Presencias de Rangos.</param>
        /// <returns>Lista de contratos activos</returns>
        public async Task<ObservableCollection<ContratoActivo>> GetSeleccionContrato(string BBDD, int Empresa, int Trabajador, int Tipo)
        {
            // Starts as an empty list, so a failure can append its "KO-" element to it. The list
            // is replaced only when deserialization succeeds.
            ObservableCollection<ContratoActivo> listContratosActivos = new ObservableCollection<ContratoActivo>();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                // Query values are concatenated without escaping. BBDD must not contain "&", "=",
                // "#" or spaces, or the query string is split differently from what is intended.
                // GetStringAsync throws on a non-success status, and that is turned into the KO
                // element below.
                string response = await client.GetStringAsync("api/presencias/GetSeleccionContrato?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Trabajador=" + Trabajador + "&Tipo=" + Tipo);
                string json = response;
                // Deserialization runs on a thread-pool thread, and .Result blocks the current
                // continuation until it finishes. A JSON body of "null" produces a null list
                // rather than an empty one.
                listContratosActivos = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<ContratoActivo>>(json)).Result;
            }
            catch (Exception ex)
            {
                // Callers detect failure by a single element whose text starts with "KO-",
                // followed by the exception message.
                listContratosActivos.Add(new ContratoActivo("KO-" + ex.Message));
            }
            return listContratosActivos;
        }

        /// <summary>
        /// Consulta los parámetros de búsqueda necesarios en los fichajes por BBDD, empresa, centro, cliente y centro del cliente.
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro: Centro al que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente: Cliente para el que trabaja el trabajador.</param>
        /// <param name="CentroCliente">CentroCliente: Centro del cliente para el que trabaja el trabajador.</param>
        /// <param name="SoloFechaHora">SoloFechaHora: Recupera solo fecha y hora.</param>
        /// <returns>Información de fichajes</returns>
        public async Task<InfoFichaje> GetInfoFichajeXCliente(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, bool SoloFechaHora)
        {
            // Returned unchanged only if the request succeeds. On any exception, a new instance
            // carrying the "KO-" message is returned instead.
            InfoFichaje infoFichaje = new InfoFichaje();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                // bool.ToString() sends "True" or "False", capitalised.
                string response = await client.GetStringAsync("api/presencias/GetInfoFichajeXCliente?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente + "&CentroCliente=" + CentroCliente + "&Trabajador=" + Trabajador + "&SoloFechaHora=" + SoloFechaHora.ToString());
                string json = response;
                // A "null" body makes this method return null instead of an InfoFichaje.
                infoFichaje = Task.Run(() => JsonConvert.DeserializeObject<InfoFichaje>(json)).Result;
            }
            catch (Exception ex)
            {
                return new InfoFichaje("KO-" + ex.Message);
            }
            return infoFichaje;

        }

        /// <summary>
        /// Registra un fichaje del trabajador para el cliente y el centro del cliente indicados.
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro: Centro al que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente: Cliente para el que trabaja el trabajador.</param>
        /// <param name="CentroCliente">CentroCliente: Centro del cliente para el que trabaja el trabajador.</param>
        /// <param name="Trabajador">Trabajador: Trabajador </param>
        /// <param name="TipoFichaje">TipoFichaje: Tipo de fichaje (E: Entrada, S: Salida, I: Inicio jornada, F: Fin jornada</param>
        /// <param name="IP">IP: Ip del dispositivo</param>
        /// <param name="Latitud">Latitud: Latitud del fichaje</param>
        /// <param name="Longitud">Longitud: Longitud del fichaje</param>
        /// <param name="Direccion">Direccion: Dirección del fichaje</param>
        /// <param name="InfoMovil">InfoMovil: Info adicional del movil</param>
        /// <returns>Código del fichaje realizado en caso de éxito, caso de error devolverá KO-Mensaje de error</returns>
        public async Task<string> PostFichajeXCliente(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, string TipoFichaje, string IP, double Latitud, double Longitud, string Direccion, string InfoMovil, int Incidencia = 0)
        {
            // Success returns the string the server sends, which the summary describes as the
            // clock-in code. Failure returns "KO-" followed by a message. A non-success status
            // gives a fixed message; an exception gives the exception text.
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                // The request is a POST with no body; everything travels in the query string.
                // Latitud and Longitud are formatted with the current culture, so under a culture
                // with a decimal comma a value such as 40.5 is sent as "40,5". Only Direccion is
                // escaped, with null sent as empty. TipoFichaje, IP and InfoMovil go in as they
                // stand. Incidencia defaults to 0 when the caller omits it.
                HttpResponseMessage response = await client.PostAsync("api/Presencias/PostFichajeXCliente?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente + "&CentroCliente=" + CentroCliente + "&Trabajador=" + Trabajador + "&TipoFichaje=" + TipoFichaje + "&IP=" + IP + "&Latitud=" + Latitud + "&Longitud=" + Longitud +
                    "&Direccion=" + Uri.EscapeDataString(Direccion ?? "") + "&InfoMovil=" + InfoMovil + "&Incidencia=" + Incidencia, null);
                // Only a 2xx status is read. Any other status discards the body and returns the
                // fixed message below.
                if (response.IsSuccessStatusCode)
                {

                    var InsertResult = await response.Content.ReadAsStringAsync();
                    // The body is expected to be a JSON string literal, for example "\"123\"". A
                    // bare, unquoted body makes DeserializeObject throw, and the exception becomes
                    // a "KO-" result.
                    var results = JsonConvert.DeserializeObject<string>(InsertResult);
                    return results;
                }
                else
                {
                    //devolvemos el mensaje controlado en caso de error.
                    return "KO-Ha ocurrido un problema inesperado al intentar fichar.";
                }
            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// Returns the type of the concept as the JSON string the server sends, or "KO-" followed
        /// by the exception message on failure.
        /// </summary>
        public async Task<string> GetTipoConcepto(string BBDD, int Empresa, int Concepto)
        {
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response = await client.GetStringAsync("api/Presencias/GetTipoConcepto?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Concepto=" + Concepto);
                var json = response;
                // A JSON "null" body returns null here, not "KO-", so a caller checking only for
                // the prefix sees neither case.
                return Task.Run(() => JsonConvert.DeserializeObject<string>(json)).Result;
            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }


        /// <summary>
        /// Recupera la lista de clientes con partes para poder seleccionarlos y registrar horas
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Trabajador">Trabajador: Trabajador del que queremos obtener los clientes con partes.</param>
        /// <returns>Lista clientes</returns>
        public async Task<ObservableCollection<Cliente>> GetClientesConPartes(string BBDD, int Empresa, int Trabajador, CancellationTokenSource tokenSource = null)
        {
            // Same failure convention as the other list methods: one Cliente element carrying
            // "KO-" plus the message.
            ObservableCollection<Cliente> listClientes = new ObservableCollection<Cliente>();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);

                string response;
                // The token is optional. Without it the request cannot be cancelled from outside.
                // With it, cancelling throws, and the cancellation also ends up as a "KO-"
                // element.
                if (tokenSource == null)
                {
                    response = await client.GetStringAsync("api/presencias/GetClientesConPartes?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Trabajador=" + Trabajador);
                }
                else
                {
                    // Same URL as the branch above, with the caller's token added. Any change to
                    // the query must be made in both branches.
                    response = await client.GetStringAsync("api/presencias/GetClientesConPartes?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Trabajador=" + Trabajador, tokenSource.Token);
                }
                string json = response;
                listClientes = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<Cliente>>(json)).Result;
            }
            catch (Exception ex)
            {
                listClientes.Add(new Cliente("KO-" + ex.Message));
            }
            return listClientes;
        }


        /// <summary>
        /// Recupera la lista de centros de clientes con partes para poder seleccionarlos y registrar horas
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente: Cliente relacionado con el centro del cliente que se busca.</param>
        /// <param name="Trabajador">Trabajador: Trabajador del que queremos obtener los centros del cliente con partes.</param>
        /// <returns>Lista centros de cliente</returns>
        public async Task<ObservableCollection<CentroCliente>> GetCenCliConPartes(string BBDD, int Empresa, int Cliente, int Trabajador)
        {
            // On failure the list holds a single CentroCliente built from "KO-" plus the message.
            ObservableCollection<CentroCliente> listCentroClientes = new ObservableCollection<CentroCliente>();

            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response = await client.GetStringAsync("api/presencias/GetCenCliConPartes?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Cliente=" + Cliente + "&Trabajador=" + Trabajador);
                string json = response;
                listCentroClientes = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<CentroCliente>>(json)).Result;
            }
            catch (Exception ex)
            {
                listCentroClientes.Add(new CentroCliente("KO-" + ex.Message));
            }
            return listCentroClientes;
        }


        /// <summary>
        /// Consulta la lista de partes del trabajador para el cliente y centro del cliente en el intervalo de fechas indicado.
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro: Centro a la que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente: Cliente del que se quiere obtener los partes.</param>
        /// <param name="CentroCliente">CentroCliente: Centro del cliente del que se quiere obtener los partes.</param>
        /// <param name="Trabajador">Trabajador: Trabajador del que se quiere obtener los partes.</param>
        /// <param name="FechaDesde">FechaDesde: Fecha desde del contrato seleccionado.</param>
        /// <param name="FechaHasta">FechaHasta: Fecha hasta del rango seleccionado.</param>
        /// <param name="SoloDiscrepancias">SoloDiscrepancias: (OPCIONAL) Si solo se van a sacar los partes con discrepancias o todos los partes</param>
        /// <returns>Lista de partes</returns>
        public async Task<ObservableCollection<Parte>> GetPartes(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, DateTime FechaDesde, DateTime FechaHasta, bool SoloDiscrepancias = false, CancellationTokenSource tokenSource = null)
        {
            // On failure the list holds a single Parte built from "KO-" plus the message,
            // including when the request is cancelled.
            ObservableCollection<Parte> listPartes = new ObservableCollection<Parte>();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response;
                if (tokenSource == null)
                {
                    // The dates are sent as "dd/MM/yyyy" with the invariant culture, so they do
                    // not depend on the phone's regional settings.
                    // SoloDiscrepancias is sent as "True" or "False".
                    response = await client.GetStringAsync("api/presencias/GetPartes?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente + "&CentroCliente=" + CentroCliente +
                    "&Trabajador=" + Trabajador + "&FechaDesde=" + FechaDesde.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "&FechaHasta=" + FechaHasta.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "&SoloDiscrepancias=" + SoloDiscrepancias);
                }
                else
                {
                    // Same URL as the branch above, with the cancellation token added. Both
                    // branches must be kept identical.
                    response = await client.GetStringAsync("api/presencias/GetPartes?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente + "&CentroCliente=" + CentroCliente +
                    "&Trabajador=" + Trabajador + "&FechaDesde=" + FechaDesde.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "&FechaHasta=" + FechaHasta.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "&SoloDiscrepancias=" + SoloDiscrepancias, tokenSource.Token);
                }
                string json = response;
                listPartes = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<Parte>>(json)).Result;
            }
            catch (Exception ex)
            {
                listPartes.Add(new Parte("KO-" + ex.Message));
            }
            return listPartes;
        }

        /// <summary>
        /// Consulta la lista de partes por conceptos del trabajador para el contrato, cliente y centro del cliente en el intervalo de fechas indicado.
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro: Centro a la que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente: Cliente del que se quiere obtener los partes.</param>
        /// <param name="CentroCliente">CentroCliente: Centro del cliente del que se quiere obtener los partes.</param>
        /// <param name="Trabajador">Trabajador: Trabajador del que se quiere obtener los partes.</param>
        /// <param name="FechaDesde">FechaDesde: Fecha desde del contrato seleccionado.</param>
        /// <param name="FechaHasta">FechaHasta: Fecha hasta del rango seleccionado.</param>
        /// <param name="SoloDiscrepancias">SoloDiscrepancias: (OPCIONAL) Si solo se van a sacar los partes con discrepancias o todos los partes</param>
        /// <returns>Lista de partes</returns>
        public async Task<ObservableCollection<Parte>> GetPartesPorConceptos(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Contrato, int Trabajador, DateTime FechaDesde, DateTime FechaHasta, bool SoloDiscrepancias = false)
        {
            // On failure the list holds a single Parte built from "KO-" plus the message.
            ObservableCollection<Parte> listPartes = new ObservableCollection<Parte>();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                // Contrato is sent after Trabajador, not in the parameter order. The dates use the
                // invariant "dd/MM/yyyy" format, as in GetPartes.
                string response = await client.GetStringAsync("api/presencias/GetPartesPorConceptos?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente + "&CentroCliente=" + CentroCliente +
                    "&Trabajador=" + Trabajador + "&Contrato=" + Contrato + "&FechaDesde=" + FechaDesde.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "&FechaHasta=" + FechaHasta.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "&SoloDiscrepancias=" + SoloDiscrepancias);
                string json = response;
                listPartes = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<Parte>>(json)).Result;
            }
            catch (Exception ex)
            {
                listPartes.Add(new Parte("KO-" + ex.Message));
            }
            return listPartes;
        }

        /// <summary>
        /// Grabamos en la bbdd la incidencia del parte a falta de firmar.
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Parte">Parte: Parte sobre el que queremos ver el número de incidencias registradas.</param>
        /// <param name="Mensaje">Mensaje: Texto a añadir a la incidencia</param>
        /// <returns>Devuelve la incidencia grabada o un KO-mensaje de error</returns>
        public async Task<string> PostIncidenciaParte(string BBDD, Parte Parte, string Mensaje, bool UsaPartesPorConceptos)
        {
            // Sends the Parte as a JSON body and the message in the query string. Returns the
            // server's JSON string, or "KO-" followed by a message.
            try
            {
                // The body is built before the header is set. A serialization error is caught
                // below like any other failure.
                var jsonContent = new StringContent(JsonConvert.SerializeObject(Parte), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);

                // Mensaje is escaped because it is free text, and a null message is sent as empty.
                // BBDD goes in as it stands.
                HttpResponseMessage response = await client.PostAsync("api/Presencias/PostIncidenciaParte?BBDD=" + BBDD + "&Mensaje=" + Uri.EscapeDataString(Mensaje ?? "") + "&UsaPartesPorConceptos=" + UsaPartesPorConceptos, jsonContent);

                if (response.IsSuccessStatusCode)
                {
                    var InsertResult = await response.Content.ReadAsStringAsync();
                    var results = JsonConvert.DeserializeObject<string>(InsertResult);
                    return results;
                }
                else
                {
                    //devolvemos el mensaje controlado en caso de error.
                    return "KO-Ha ocurrido un problema inesperado al intentar grabar la incidencia.";
                }

            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// Graba el parte introducido
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Usuario">Usuario: Usuario que registra el parte.</param>
        /// <param name="Modo">Modo: AD(Añadir), MO (Modificar), SUS(Suspender), RES(Resolver), Mensaje(Chat de discrepancias)</param>
        /// <param name="Parte">Parte: Parte a registrar</param>
        /// <returns></returns>
        public async Task<string> PostParte(string BBDD, string Usuario, string Modo, Parte Parte, string IP)
        {
            // Sends the Parte as a JSON body. Usuario, Modo and IP go in the query string
            // unescaped, so they must not contain reserved URL characters. The documented Modo
            // values are short codes, apart from the free word for the discrepancy chat.
            try
            {
                var jsonContent = new StringContent(JsonConvert.SerializeObject(Parte), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                // The returned string is the server's result on 2xx. Any other status is replaced
                // by the fixed message below.
                HttpResponseMessage response = await client.PostAsync("api/Presencias/PostParte?BBDD=" + BBDD + "&Usuario=" + Usuario + "&Modo=" + Modo + "&IP=" + IP, jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    var InsertResult = await response.Content.ReadAsStringAsync();
                    var results = JsonConvert.DeserializeObject<string>(InsertResult);
                    return results;
                }
                else
                {
                    //devolvemos el mensaje controlado en caso de error.
                    return "KO-Ha ocurrido un problema inesperado al intentar grabar el parte.";
                }
            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }


        /// <summary>
        /// Graba el parte introducido
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Usuario">Usuario: Usuario que registra el parte.</param>
        /// <param name="Modo">Modo: AD(Añadir), MO (Modificar), SUS(Suspender), RES(Resolver), Mensaje(Chat de discrepancias)</param>
        /// <param name="Parte">Parte: Parte a registrar</param>
        /// <returns></returns>
        public async Task<string> PostPartePorConcepto(string BBDD, string Usuario, string Modo, Parte Parte)
        {
            // Same contract as PostParte, but posts to the per-concept endpoint and sends no IP.
            try
            {
                var jsonContent = new StringContent(JsonConvert.SerializeObject(Parte), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                HttpResponseMessage response = await client.PostAsync("api/Presencias/PostPartePorConcepto?BBDD=" + BBDD + "&Usuario=" + Usuario + "&Modo=" + Modo, jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    var InsertResult = await response.Content.ReadAsStringAsync();
                    var results = JsonConvert.DeserializeObject<string>(InsertResult);
                    return results;
                }
                else
                {
                    //devolvemos el mensaje controlado en caso de error.
                    return "KO-Ha ocurrido un problema inesperado al intentar grabar el parte.";
                }
            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// Recupera la lista de conceptos usados en presencias sin discrepancias
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro al que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente al que pertenece el trabajador.</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Concepto>> GetConceptosPresencia(string BBDD, int Empresa, int Centro, int Cliente)
        {
            // On failure the list holds a single Concepto built from "KO-" plus the message.
            ObservableCollection<Concepto> listConceptos = new ObservableCollection<Concepto>();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response = await client.GetStringAsync("api/presencias/GetConceptosPresencia?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente);
                string json = response;
                listConceptos = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<Concepto>>(json)).Result;
            }
            catch (Exception ex)
            {
                listConceptos.Add(new Concepto("KO-" + ex.Message));
            }
            return listConceptos;
        }

        /// <summary>
        /// Recupera la lista de conceptos usados en los partes.
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro al que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente al que pertenece el trabajador.</param>
        /// <param name="CPD">CodParte: Id del parte que se quiere recuperar.</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Concepto>> GetConceptosParte(string BBDD, int Empresa, int Centro, int Cliente, int Cencli, int CPD = -1)
        {
            // CPD defaults to -1 when the caller passes none. Despite the method name, this calls
            // the GetConceptosPartesPorConcepto endpoint, with Cencli as the client-site
            // parameter.
            ObservableCollection<Concepto> listConceptos = new ObservableCollection<Concepto>();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response = await client.GetStringAsync("api/presencias/GetConceptosPartesPorConcepto?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro +
                    "&Cliente=" + Cliente + "&Cencli=" + Cencli + "&CPD=" + CPD);
                string json = response;
                listConceptos = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<Concepto>>(json)).Result;
            }
            catch (Exception ex)
            {
                listConceptos.Add(new Concepto("KO-" + ex.Message));
            }
            return listConceptos;
        }

        /// <summary>
        /// Recupera la lista de conceptos usados en presencias
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro al que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente al que pertenece el trabajador.</param>
        /// <param name="CentroCliente">CentroCliente: Centro del cliente al que pertenece el trabajador.</param>
        /// <param name="Trabajador">Trabajador: Código del trabajador del que se quiere recuperar los conceptos.</param>
        /// <param name="CodParte">CodParte: Id del parte que se quiere recuperar.</param>
        /// <param name="HayDiscrepancia">HayDiscrepancia: Indica si el parte alojado en cock tiene una discrepancia.</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Concepto>> GetConceptosPresenciaXParte(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int CodParte, bool HayDiscrepancia)
        {
            // On failure the list holds a single Concepto built from "KO-" plus the message.
            // HayDiscrepancia is sent as "True" or "False".
            ObservableCollection<Concepto> listConceptos = new ObservableCollection<Concepto>();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response = await client.GetStringAsync("api/presencias/GetConceptosPresenciaXParte?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente +
                    "&CentroCliente=" + CentroCliente + "&Trabajador=" + Trabajador + "&CodParte=" + CodParte + "&HayDiscrepancia=" + HayDiscrepancia);
                string json = response;
                listConceptos = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<Concepto>>(json)).Result;
            }
            catch (Exception ex)
            {
                listConceptos.Add(new Concepto("KO-" + ex.Message));
            }
            return listConceptos;
        }

        /// <summary>
        /// Recupera la lista de conceptos usados en presencias
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro al que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente al que pertenece el trabajador.</param>
        /// <param name="CentroCliente">CentroCliente: Centro del cliente al que pertenece el trabajador.</param>
        /// <param name="Trabajador">Trabajador: Código del trabajador del que se quiere recuperar los conceptos.</param>
        /// <param name="Contrato">Contrato: Id del contrato del que se quieren recuperar los conceptos.</param>
        /// <param name="CPD">CPD: Id del concepto de partes por disponibilidad.</param>
        /// <param name="Fecha">Fecha: Fecha que hace referencia a la fecha del parte y los conceptos que lo componen.</param>
        /// <param name="HayDiscrepancia">HayDiscrepancia: Indica si el parte alojado en cock tiene una discrepancia.</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Concepto>> GetConceptosPorParte(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int Contrato, int CPD, DateTime Fecha, bool HayDiscrepancia)
        {
            // On failure the list holds a single Concepto built from "KO-" plus the message.
            ObservableCollection<Concepto> listConceptos = new ObservableCollection<Concepto>();
            try
            {
                // Here the header is set before the endpoint call, as in the other methods. The
                // comment below it belongs with the header line.
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                // UP330283 -- 20/12/21
                string response = await client.GetStringAsync("api/presencias/GetConceptosPorParte?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente +
                    "&CentroCliente=" + CentroCliente + "&Trabajador=" + Trabajador + "&Contrato=" + Contrato + "&CPD=" + CPD + "&Fecha=" + Fecha.ToString("dd/MM/yyyy") + "&HayDiscrepancia=" + HayDiscrepancia);
                string json = response;
                listConceptos = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<Concepto>>(json)).Result;
            }
            catch (Exception ex)
            {
                listConceptos.Add(new Concepto("KO-" + ex.Message));
            }
            return listConceptos;
        }

        /// <summary>
        /// Recupera la lista de otros conceptos de presencias sin discrepancias.
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro a la que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente del que se quiere obtener los partes.</param>
        /// <returns>Lista de otros conceptos</returns>
        public async Task<ObservableCollection<Concepto>> GetOtrosConceptos(string BBDD, int Empresa, int Centro, int Cliente)
        {
            // On failure the list holds a single Concepto built from "KO-" plus the message.
            ObservableCollection<Concepto> listConceptos = new ObservableCollection<Concepto>();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response = await client.GetStringAsync("api/presencias/GetOtrosConceptos?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente);
                string json = response;
                listConceptos = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<Concepto>>(json)).Result;
            }
            catch (Exception ex)
            {
                listConceptos.Add(new Concepto("KO-" + ex.Message));
            }
            return listConceptos;
        }


        /// <summary>
        /// Recupera la lista de otros conceptos de presencias sin discrepancias.
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro a la que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente del que se quiere obtener los partes.</param>
        /// <param name="CodParte">CodParte: Id del parte</param>
        /// <returns>Lista de otros conceptos</returns>
        public async Task<ObservableCollection<Concepto>> GetOtrosConceptosXParte(string BBDD, int Empresa, int Centro, int Cliente, int CodParte)
        {
            // On failure the list holds a single Concepto built from "KO-" plus the message.
            ObservableCollection<Concepto> listConceptos = new ObservableCollection<Concepto>();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response = await client.GetStringAsync("api/presencias/GetOtrosConceptosXParte?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente + "&CodParte=" + CodParte);
                string json = response;
                listConceptos = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<Concepto>>(json)).Result;
            }
            catch (Exception ex)
            {
                listConceptos.Add(new Concepto("KO-" + ex.Message));
            }
            return listConceptos;
        }

        /// <summary>
        /// Recupera la discrepancia del parte
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro a la que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente del que se quiere obtener los partes.</param>
        /// <param name="CentroCliente">CentroCliente: Centro del cliente del que se quiere obtener los partes.</param>
        /// <param name="Trabajador">Trabajador: Trabajador del que se quiere obtener los partes.</param>
        /// <param name="CodParte">CodParte: Código que indica que parte se va a recuperar.</param>
        /// <returns></returns>
        public async Task<Discrepancia> GetDiscrepanciaXParte(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int CodParte)
        {
            // Replaced by the deserialized object on success. On an exception, a Discrepancia
            // carrying "KO-" plus the message is returned instead.
            Discrepancia discrepancia = new Discrepancia();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response = await client.GetStringAsync("api/presencias/GetDiscrepanciaXParte?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente + "&CentroCliente=" + CentroCliente + "&Trabajador=" + Trabajador + "&CodParte=" + CodParte);
                string json = response;
                discrepancia = Task.Run(() => JsonConvert.DeserializeObject<Discrepancia>(json)).Result;
            }
            catch (Exception ex)
            {
                return new Discrepancia("KO-" + ex.Message);
            }
            return discrepancia;
        }

        /// <summary>
        /// Recupera la discrepancia del parte por conceptos
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro a la que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente del que se quiere obtener los partes.</param>
        /// <param name="CentroCliente">CentroCliente: Centro del cliente del que se quiere obtener los partes.</param>
        /// <param name="Trabajador">Trabajador: Trabajador del que se quiere obtener los partes.</param>
        /// <param name="Contrato">Contrato: Id del contrato del que se quieren recuperar los conceptos.</param>
        /// <param name="CPD">CPD: Id del concepto de partes por disponibilidad.</param>
        /// <param name="Fecha">Fecha: Fecha que hace referencia a la fecha del parte y los conceptos que lo componen.</param>
        /// <returns></returns>
        public async Task<Discrepancia> GetDiscrepanciaPartePorConceptos(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int Contrato, int CPD, DateTime Fecha)
        {
            // On an exception, returns a Discrepancia carrying "KO-" plus the message.
            Discrepancia discrepancia = new Discrepancia();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                // The date is written as day/month/year without zero padding and without culture
                // formatting. For example, 5 March 2024 is sent as "5/3/2024", while
                // GetConceptosPorParte sends the same date through ToString("dd/MM/yyyy").
                string response = await client.GetStringAsync("api/presencias/GetDiscrepanciaPartePorConceptos?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente + "&CentroCliente=" + CentroCliente +
                    "&Trabajador=" + Trabajador + "&Contrato=" + Contrato + "&CPD=" + CPD + "&Fecha=" + Fecha.Day + "/" + Fecha.Month + "/" + Fecha.Year);
                string json = response;
                discrepancia = Task.Run(() => JsonConvert.DeserializeObject<Discrepancia>(json)).Result;
            }
            catch (Exception ex)
            {
                return new Discrepancia("KO-" + ex.Message);
            }
            return discrepancia;
        }

        /// <summary>
        /// Calcula la fecha mínima con la que el trabajador tiene partes posibles.
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro al que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente del que se quiere obtener los partes.</param>
        /// <param name="CentroCliente">CentroCliente: Centro del cliente del que se quiere obtener los partes.</param>
        /// <param name="Contrato">Trabajador: El código de contrato o de rango del trabajador.</param>
        /// <returns>Fecha mínima</returns>
        public async Task<string> GetFechaMinimaPartes(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Contrato)
        {
            // Returns the minimum date exactly as the server's JSON string, unparsed. Failure
            // returns "KO-" followed by the message.
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response = await client.GetStringAsync("api/Presencias/GetFechaMinimaPartes?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente + "&CentroCliente=" + CentroCliente + "&Contrato=" + Contrato);
                var json = response;
                return Task.Run(() => JsonConvert.DeserializeObject<string>(json)).Result;
            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// Indica si el portal tiene permitido el modo sin presencias para el cliente y centro seleccionados
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro al que pertenece el trabajador.</param>
        /// <param name="Cliente">Cliente del que se quiere obtener los partes.</param>
        /// <param name="CentroCliente">CentroCliente: Centro del cliente del que se quiere obtener los partes.</param>
        /// <returns>Si o No</returns>
        public async Task<string> PermitePortalSinPresencias(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente)
        {
            // Returns the server's answer as the JSON string it sends (the summary says yes or
            // no). Failure returns "KO-" followed by the message.
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response = await client.GetStringAsync("api/Presencias/PermitePortalSinPresencias?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente + "&CentroCliente=" + CentroCliente);
                var json = response;
                return Task.Run(() => JsonConvert.DeserializeObject<string>(json)).Result;
            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// Consulta los centros ed cliente con marcajes dentro del intervalo FechaDesde FechaHasta
        /// </summary>
        /// <param name="BBDD">BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Trabajador">Trabajador: Trabajador del que se van a recuperar los datos.</param>
        /// <param name="FechaDesde">FechaDesde: Fecha de inicio del intervalo de consulta.</param>
        /// <param name="FechaHasta">FechaHasta: Fecha de fin del intervalo de consulta</param>
        /// <param name="TokenSource">TokenSource: Token de cancelación</param>
        /// <returns></returns>
        public async Task<ObservableCollection<CentroCliente>> GetCenCliConMarcajes(string BBDD, int Empresa, int Trabajador, DateTime FechaDesde, DateTime FechaHasta, CancellationTokenSource TokenSource)
        {
            // TokenSource is required here. A null source throws when .Token is read inside the
            // try, and the method returns a one-element "KO-" list.
            ObservableCollection<CentroCliente> listCenCli = new ObservableCollection<CentroCliente>();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                // In a custom format string, "/" is replaced by the current culture's date
                // separator. The day-first order is fixed, but the separator follows the device
                // settings.
                string response = await client.GetStringAsync("api/presencias/GetCenCliConMarcajes?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Trabajador=" + Trabajador +
                    "&FechaDesde=" + FechaDesde.ToString("dd/MM/yyyy") + "&FechaHasta=" + FechaHasta.ToString("dd/MM/yyyy"), TokenSource.Token);
                string json = response;
                listCenCli = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<CentroCliente>>(json)).Result;
            }
            catch (Exception ex)
            {
                listCenCli.Add(new CentroCliente("KO-" + ex.Message));
            }
            return listCenCli;
        }

        /// <summary>
        /// Consulta los marcajes de fichaje y su último evento, en el intervalo dado.
        /// </summary>
        /// <param name="BBDD">BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Trabajador">Trabajador: Trabajador del que se van a recuperar los datos.</param>
        /// <param name="FechaDesde">FechaDesde: Fecha de inicio del intervalo de consulta.</param>
        /// <param name="FechaHasta">FechaHasta: Fecha de fin del intervalo de consulta</param>
        /// <param name="TokenSource">TokenSource: Token de cancelación.</param>
        /// <returns></returns>
        public async Task<ObservableCollection<MarcajeFecha>> GetMarcajeFechas(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, DateTime FechaDesde, DateTime FechaHasta, CancellationTokenSource TokenSource)
        {
            // TokenSource is required, as in GetCenCliConMarcajes. Cancelling it or passing null
            // gives a single MarcajeFecha built from "KO-" plus the message.
            ObservableCollection<MarcajeFecha> listaFechas = new ObservableCollection<MarcajeFecha>();
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                string response = await client.GetStringAsync("api/presencias/GetMarcajeFechas?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&Cliente=" + Cliente + "&CentroCliente=" +
                    CentroCliente + "&Trabajador=" + Trabajador + "&FechaDesde=" + FechaDesde.ToString("dd/MM/yyyy") + "&FechaHasta=" + FechaHasta.ToString("dd/MM/yyyy"), TokenSource.Token);
                string json = response;
                listaFechas = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<MarcajeFecha>>(json)).Result;
            }
            catch (Exception ex)
            {
                listaFechas.Add(new MarcajeFecha("KO-" + ex.Message));
            }
            return listaFechas;
        }


        /// <summary>
        /// Recupera el texto auxiliar para los registros de horas
        /// </summary>
        /// <param name="BBDD">BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Trabajador">Trabajador: Trabajador para el que buscamos el texto auxiliar.</param>
        /// <param name="HayFichajes">HayFichajes: Indica si tengo que consultar fichajes.</param>
        /// <param name="HayPartes">HayPartes: Indica si tengo que consultar partes.</param>
        /// <returns>Texto para los registros de horas</returns>
        public async Task<string> GetTextoRegistroHoras(string BBDD, int Empresa, int Trabajador, bool HayFichajes, bool HayPartes)
        {
            // A non-success status returns a "KO-" message. An exception instead returns the
            // display text "-- No disponible --". Callers therefore see two different failure
            // shapes from this method.
            try
            {
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                // GetAsync is used, not GetStringAsync, so a non-success status does not throw and
                // is handled by the check below.
                var response = await client.GetAsync("api/Presencias/GetTextoRegistroHoras?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Trabajador=" + Trabajador
                    + "&HayFichajes=" + HayFichajes + "&HayPartes=" + HayPartes);
                if (response.IsSuccessStatusCode)
                {
                    var InsertResult = await response.Content.ReadAsStringAsync();
                    var Result = JsonConvert.DeserializeObject<string>(InsertResult);

                    return Result;
                }
                else
                {
                    //devolvemos el mensaje controlado en caso de error.
                    return "KO-Ha ocurrido un problema inesperado al intentar obtener el texto auxiliar del registro de horas.";
                }

            }
            catch (Exception)
            {

                return "-- No disponible --";
            }
        }


        /// <summary>
        /// Consulta las presencias
        /// </summary>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Trabajador">Trabajador: Trabajador del que se van a recuperar los datos.</param>
        /// <param name="FechaDesde">FechaDesde: Fecha de inicio del intervalo de consulta.</param>
        /// <param name="FechaHasta">FechaHasta: Fecha de fin del intervalo de consulta.</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Presencia>> GetPresencias(int Empresa, int Trabajador, int Estado, DateTime FechaDesde, DateTime FechaHasta)
        {
            // Unlike the other list methods, any failure returns the empty list with no "KO-"
            // element. An empty result cannot be told apart from a failed request.
            ObservableCollection<Presencia> listPresencias = new ObservableCollection<Presencia>();
            try
            {
                // BBDD comes from the stored settings, not from a parameter.
                var BBDD = _settingsService.BBDD;
                // UP330283 -- 20/12/21
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                // Estado is passed through as an integer. The dates use "dd/MM/yyyy" with the
                // culture's separator.
                string response = await client.GetStringAsync("api/Presencias/GetPresencias?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Trabajador=" + Trabajador +
                    "&Estado=" + Estado + "&FechaDesde=" + FechaDesde.ToString("dd/MM/yyyy") + "&FechaHasta=" + FechaHasta.ToString("dd/MM/yyyy"));
                string json = response;
                listPresencias = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<Presencia>>(json)).Result;
            }
            catch (Exception)
            {
            }
            return listPresencias;
        }

        /// <summary>
        /// Graba el registro de presencia visualizada
        /// </summary>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Centro">Centro al que pertenece el trabajador.</param>
        /// <param name="TipoEntidad">TipoEntidad: Tipo entidad visualizada (T: TOTAL,  I: Fichajes Incidencias, D: Disponibilidades, M: Movilidades)</param>
        /// <param name="Entidad">Entidad: Indica el código de la entidad visualizada (Iniciales o Código Concepto o vacío si es T=TOTAL ó M=Movilidades)</param>
        /// <param name="TipoDocumento">TipoDocumento: Tipo de documento visualizado (H=Fichaje Incompleto, P=Parte, B=Parte de baja, Z=Parte de baja de tiempo parcial)</param>
        /// <param name="Contador">Contador: Indica el contador del parte del que se ha generado la presencia (Vacío para fichajes incompletos)</param>
        /// <returns></returns>
        public async Task<string> PostRegistroPresenciaVisualizada(int Empresa, int Centro, int TipoEntidad, string Entidad, string TipoDocumento, int Contador, string IP)
        {
            // BBDD and Usuario are taken from the stored settings. TipoEntidad is an int even
            // though the summary lists letter codes. Entidad, TipoDocumento, Usuario and IP are
            // sent unescaped.
            try
            {
                var BBDD = _settingsService.BBDD;
                var Usuario = _settingsService.Usuario;
                string request = "api/Presencias/PostPresenciaVisualizada?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Centro=" + Centro + "&TipoEntidad=" + TipoEntidad + "&Entidad=" + Entidad +
                    "&TipoDocumento=" + TipoDocumento + "&Contador=" + Contador + "&Usuario=" + Usuario + "&IP=" + IP;
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                // POST with no body; all data is in the query string.
                HttpResponseMessage response = await client.PostAsync(request, null);
                if (response.IsSuccessStatusCode)
                {
                    var InsertResult = await response.Content.ReadAsStringAsync();
                    var results = JsonConvert.DeserializeObject<string>(InsertResult);

                    return results;
                }
                else
                {
                    //devolvemos el mensaje controlado en caso de error.
                    return "KO-Ha ocurrido un problema inesperado al intentar grabar la visualización.";
                }

            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }


        /// <summary>
        /// Graba el registro de presencia visualizada y devuelve el PDF que contiene todas las presencias.
        /// </summary>
        /// <param name="presencias">presencias: Presencias que van a ser consumidas en el PDF</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="Entidad">Entidad: Indica el tipo de entidad para el que se usará el firmado (*TODAS*)</param>
        /// <param name="IP">IP: IP del dispositivo</param>
        /// <returns></returns>
        public async Task<string> PostPDFTodasPresencias(ObservableCollection<Presencia> presencias, int Empresa, string Entidad, string IP)
        {
            // Starts empty and is overwritten on every path, so the value returned is always the
            // server's string, a "KO-" message, or null for a JSON "null" body.
            string result = "";
            try
            {
                var BBDD = _settingsService.BBDD;
                var Usuario = _settingsService.Usuario;
                // The $ prefix has no placeholders; the URL is built by concatenation. Entidad is
                // sent unescaped, and the summary documents "*TODAS*" for it.
                var url = $"api/Presencias/PostPDFTodasPresencias?BBDD=" + BBDD + "&Empresa=" + Empresa + "&Entidad=" + Entidad + "&Usuario=" + Usuario + "&IP=" + IP;

                // The whole presencias collection goes in the body. The server's JSON string, per
                // the summary the PDF, is returned as it stands without decoding.
                var jsonContent = new StringContent(JsonConvert.SerializeObject(presencias), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);
                HttpResponseMessage response = await client.PostAsync(url, jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    var InsertResult = await response.Content.ReadAsStringAsync();
                    result = JsonConvert.DeserializeObject<string>(InsertResult);

                }
                else
                {
                    //devolvemos el mensaje controlado en caso de error.
                    result = "KO-Ha ocurrido un problema inesperado al intentar grabar la visualización y obtener el PDF de todas las presencias.";
                }
            }
            catch (Exception ex)
            {
                result = "KO-" + ex.Message;
            }
            return result;

        }


        /// <summary>
        /// Generar el token de validación para el trabajador por email
        /// </summary>
        /// <param name="BBDD">BBDD: BBDD de la instancia de Portal TT con la que trabaja el usuario.</param>
        /// <param name="Empresa">Empresa: Empresa en la que trabaja el usuario.</param>
        /// <param name="candidato">candidato:Trabajador que va a firmar.</param>
        /// <param name="Usuario">Usuario: Quien solicita la firma. Usuario que contacta.</param>
        /// <param name="IP">IP: IP del solicitante.</param>
        /// <param name="presencias">Presencias:lista de presencias firmadas.</param>
        /// <returns></returns>
        public async Task<string> GenerarEnviarPIN(string BBDD, int Empresa, int Candidato, string Usuario, string IP, List<Presencia> presencias)
        {
            // First step of signing: asks the server to generate a PIN and send it by email for
            // the given presencias. The PIN is later passed to PostValidaFirmaPresencia together
            // with the same presencias.
            try
            {
                // Interpolated values are inserted unescaped, so Usuario and IP must not contain
                // reserved URL characters. The parameter is sent under the lowercase name
                // "candidato".
                var url = $"api/Presencias/PostGenerarEnviarPIN?BBDD={BBDD}&Empresa={Empresa}&candidato={Candidato}&Usuario={Usuario}&IP={IP}";
                // The list is serialized as the JSON body. A null list serializes to "null" and is
                // still sent.
                var jsonContent = new StringContent(JsonConvert.SerializeObject(presencias), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);

                HttpResponseMessage response = await client.PostAsync(url, jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    var InsertResult = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<string>(InsertResult);

                    return result;

                }
                else
                {
                    //devolvemos el mensaje controlado en caso de error.
                    return "KO-Ha ocurrido un problema inesperado al enviar el código de validación.";
                }
            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// Valida el token enviado y firma las presencias en el caso de que este sea correcto.
        /// </summary>
        /// <param name="presencias">presencias: Presencias que van a ser consumidas en el PDF</param>
        /// <param name="Empresa">Empresa: Empresa a la que pertenece el trabajador.</param>
        /// <param name="candidato">candidato: Trabajador que presenta el requerimiento de firma</param>
        /// <param name="trabajador">trabajador: Trabajador que actúa como el que firma</param>
        /// <param name="PinCertificado">PinCertificado: Token generado y enviado por email para el firmado</param>
        /// <param name="contraseñaCertificado">contraseñaCertificado: Constraseña utilizada para la creación del certificado</param>
        /// <returns></returns>
        public async Task<string> PostValidaFirmaPresencia
            (List<Presencia> presencias,
            int Empresa,
            int candidato,
            int trabajador,
            string PinCertificado,
            string contraseñaCertificado)
        {
            // Overwritten on every path, so the method returns the server's string, a "KO-"
            // message, or null for a JSON "null" body.
            string result = "";
            try
            {
                var BBDD = _settingsService.BBDD;
                // BBDD comes from the stored settings. Only the certificate password is escaped,
                // with null sent as empty. The PIN is sent unescaped under the name PinValidacion,
                // so it must not contain reserved URL characters.
                var url = $"api/Presencias/PostValidarFirmaPresencia" +
                    $"?BBDD=" + BBDD +
                    $"&Empresa=" + Empresa +
                    $"&Candidato=" + candidato +
                    $"&Trabajador=" + trabajador +
                    $"&PinValidacion=" + PinCertificado +
                    $"&ContraseñaCertificado=" + Uri.EscapeDataString(contraseñaCertificado ?? "");
                // The presencias travel in the body. They are expected to be the same ones sent
                // with GenerarEnviarPIN, since the summary ties this PIN to signing them.
                var jsonContent = new StringContent(JsonConvert.SerializeObject(presencias), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.miMainPage.SettingsService.TokenAcceso);

                // A non-success status yields the fixed "KO-" message below, so a server-side
                // rejection of the PIN is reported only if the server returns it with a 2xx
                // status.
                HttpResponseMessage response = await client.PostAsync(url, jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    var InsertResult = await response.Content.ReadAsStringAsync();
                    result = JsonConvert.DeserializeObject<string>(InsertResult);

                }
                else
                {
                    //devolvemos el mensaje controlado en caso de error.
                    result = "KO-Ha ocurrido un problema inesperado al intentar validar las presencias.";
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
