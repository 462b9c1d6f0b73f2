/*
 * Client for the backend's Redirect endpoints that drive the login and signing steps. It asks the
 * server for the next step, accepts the privacy notice, and generates and sends a signing PIN for
 * one document or for a list. It also checks a PIN with an optional password, and accepts the
 * digital-signature authorization, an IBAN check and an IRPF change request. Every method
 * refreshes the bearer header on the shared HttpClient, escapes the string query values, and
 * decodes the reply as a JSON string. A non-success status returns a fixed KO- message, and an
 * exception returns "KO-" plus its message.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace EvvoVan.Services.Data
{
    public class DataRedirect : IDataRedirect
    {

        // Initialize the client for the API 
        private SettingsService _settingsService;
        /// <summary>
        /// Shared by all methods. Its Authorization header is rewritten before each request.
        /// </summary>
        HttpClient client;

        public DataRedirect()
        {
            client = new HttpClient();
            // The cast throws InvalidCastException if the settings service is not a
            // SettingsService. App.miMainPage must be set before construction.
            _settingsService = (SettingsService)App.miMainPage.SettingsService;
            var settings = ((Microsoft.Extensions.Configuration.IConfiguration)MauiProgram.Services.GetService(typeof(Microsoft.Extensions.Configuration.IConfiguration)))!.GetRequiredSection("Settings").Get<AppSettings>();

            // The trailing slash keeps the last segment of APIBackendUrl when relative
            // "api/Redirect/..." paths are resolved.
            client.BaseAddress = new Uri(settings.APIBackendUrl + "/");
            // Each call sets the token again, so a later user's calls carry that user's token.
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
        }

        /// <summary>
        /// Null becomes an empty value, and reserved characters such as &amp; or = are
        /// percent-encoded so they stay inside one parameter.
        /// </summary>
        private static string EscapeQuery(string value) => Uri.EscapeDataString(value ?? string.Empty);

        /// <summary>
        /// Asks the server which step comes next for this candidate or worker. iPaso defaults to 0
        /// and is sent unchanged.
        /// </summary>
        public async Task<string> GetRedirect(string BBDD, int Empresa, int Candidato, int Trabajador, int iPaso = 0)
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // No cancellation token is passed, so the call waits until it completes or until
                // the client's timeout elapses.
                var response = await client.GetAsync($"api/Redirect/GetRedirect?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Candidato={Candidato}&Trabajador={Trabajador}&iPaso={iPaso}");
                if (response.IsSuccessStatusCode)
                {
                    // The body must be a JSON string literal: a body of "\"OK\"" decodes to OK, a
                    // bare OK throws and returns as a KO- message, and a body of null yields null.
                    var responseDevuelto = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    return responseDevuelto;
                }
                else
                {
                    return "KO-Ha ocurrido un problema inesperado intentando obtener el siguiente paso del login.";
                }

            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// Records acceptance of the privacy notice for the candidate and sends the notice text
        /// along with it.
        /// </summary>
        public async Task<string> AceptarRGPD(string BBDD, int Empresa, int Candidato, string AvisoLegal)
        {
            try
            {
                // Serializing the text turns it into a JSON string literal, which keeps quotes and
                // line breaks intact in the body.
                var stringContent = new StringContent(JsonConvert.SerializeObject(AvisoLegal), Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.PostAsync($"api/Redirect/AceptarRGPD?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Candidato={Candidato}", stringContent);

                if (response.IsSuccessStatusCode)
                {
                    var responseDevuelto = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    return responseDevuelto;
                }
                else
                {
                    return "KO-Ha ocurrido un problema inesperado intentando aceptar el RGPD.";
                }

            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// Optional arguments default to 0 or an empty string and are still sent. An empty string
        /// appears as "Name=" with no value, so the server always receives all fifteen parameters.
        /// </summary>
        public async Task<string> GenerarEnviarPIN(string BBDD, int Empresa, int Candidato, int Trabajador, string TipoDocumento, string Usuario, string IP, int Centro = 0, int Contrato = 0, string TipoContratoOtros = "", string TipoDocContratoOtros = "", string FechaVencRecMed = "", int RdEmpresa = 0, int RdCentro = 0, int Contador = 0)
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.GetAsync($"api/Redirect/GenerarEnviarPIN?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Candidato={Candidato}&Trabajador={Trabajador}&TipoDocumento={EscapeQuery(TipoDocumento)}&Usuario={EscapeQuery(Usuario)}&IP={EscapeQuery(IP)}&Centro={Centro}&Contrato={Contrato}&TipoContratoOtros={EscapeQuery(TipoContratoOtros)}&TipoDocContratoOtros={EscapeQuery(TipoDocContratoOtros)}&FechaVencRecMed={EscapeQuery(FechaVencRecMed)}&RdEmpresa={RdEmpresa}&RdCentro={RdCentro}&Contador={Contador}");

                if (response.IsSuccessStatusCode)
                {
                    var responseDevuelto = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    return responseDevuelto;
                }
                else
                {
                    return "KO-Ha ocurrido un problema inesperado al generar tu clave de firma.";
                }

            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// The documents go in the JSON body rather than the query string, and a null list
        /// serializes to "null". Tipo is sent under the parameter name TipoDocumento.
        /// </summary>
        public async Task<string> GenerarEnviarPINConListaEnvios(string BBDD, string Tipo, int Empresa, int Candidato, string Usuario, string IP, List<FirmaDocumento> ListFirmaDocumentos)
        {
            try
            {
                var stringContent = new StringContent(JsonConvert.SerializeObject(ListFirmaDocumentos), Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.PostAsync($"api/Redirect/GenerarEnviarPINConListaEnvios?BBDD={EscapeQuery(BBDD)}&TipoDocumento={EscapeQuery(Tipo)}&Empresa={Empresa}&Candidato={Candidato}&Usuario={EscapeQuery(Usuario)}&IP={EscapeQuery(IP)}", stringContent);

                if (response.IsSuccessStatusCode)
                {
                    var responseDevuelto = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    return responseDevuelto;
                }
                else
                {
                    return "KO-Ha ocurrido un problema inesperado al generar tu clave de firma.";
                }

            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// Checks the PIN and, when one is given, the password. Only the values pass through
        /// EscapeQuery; the key names, including Contraseña, are written as they stand.
        /// </summary>
        public async Task<string> ComprobarPINContra(string BBDD, int Empresa, int Candidato, int Trabajador, string TipoDocumento, string PIN, string Contraseña = "", int Centro = 0, int Contrato = 0, string TipoContratoOtros = "", string TipoDocContraOtros = "", int Contador = 0)
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.GetAsync($"api/Redirect/ComprobarPINContra?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Candidato={Candidato}&Trabajador={Trabajador}&TipoDocumento={EscapeQuery(TipoDocumento)}&PIN={EscapeQuery(PIN)}&Contraseña={EscapeQuery(Contraseña)}&Centro={Centro}&Contrato={Contrato}&Contador={Contador}&TipoContratoOtros={EscapeQuery(TipoContratoOtros)}&TipoDocContraOtros={EscapeQuery(TipoDocContraOtros)}");

                if (response.IsSuccessStatusCode)
                {
                    var responseDevuelto = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    return responseDevuelto;
                }
                else
                {
                    // The message picks singular or plural. An empty or whitespace Contraseña
                    // means only the PIN was checked ("la clave"); otherwise both PIN and password
                    // were checked ("las claves").
                    return "KO-Ha ocurrido un problema inesperado al comprobar la validez de " + (string.IsNullOrWhiteSpace(Contraseña) ? "la clave" : "las claves") + " de firma.";
                }

            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// Posts with a null body, so user, IP, PIN, device and password all travel in the query
        /// string.
        /// </summary>
        public async Task<string> AceptarAutorizacionFD(string BBDD, int Empresa, int Candidato, int Trabajador, string Usuario, string IP, string PIN, string Dispositivo, string Contraseña = "")
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.PostAsync($"api/Redirect/AceptarAutorizacionFD?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Candidato={Candidato}&Trabajador={Trabajador}&Usuario={EscapeQuery(Usuario)}&IP={EscapeQuery(IP)}&PIN={EscapeQuery(PIN)}&Dispositivo={EscapeQuery(Dispositivo)}&Contraseña={EscapeQuery(Contraseña)}", null);

                if (response.IsSuccessStatusCode)
                {
                    var responseDevuelto = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    return responseDevuelto;
                }
                else
                {
                    return "KO-Ha ocurrido un problema inesperado intentando aceptar la Autorización de Firma Digital.";
                }

            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// Takes the same parameters as AceptarAutorizacionFD plus IBAN. When IBAN is left at its
        /// default, it is sent as an empty value.
        /// </summary>
        public async Task<string> AceptarComprobacionIBAN(string BBDD, int Empresa, int Candidato, int Trabajador, string Usuario, string IP, string PIN, string Dispositivo, string Contraseña = "", string IBAN = "")
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.PostAsync($"api/Redirect/AceptarComprobacionIBAN?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Candidato={Candidato}&Trabajador={Trabajador}&Usuario={EscapeQuery(Usuario)}&IP={EscapeQuery(IP)}&PIN={EscapeQuery(PIN)}&Dispositivo={EscapeQuery(Dispositivo)}&Contraseña={EscapeQuery(Contraseña)}&IBAN={EscapeQuery(IBAN)}", null);

                if (response.IsSuccessStatusCode)
                {
                    var responseDevuelto = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    return responseDevuelto;
                }
                else
                {
                    return "KO-Ha ocurrido un problema inesperado intentando aceptar la Comprobación del IBAN.";
                }

            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

        /// <summary>
        /// The IRPF figures are strings and are escaped like every other value. A decimal such as
        /// "15,5" therefore arrives with its comma encoded as %2C.
        /// </summary>
        public async Task<string> AceptarSolicitudCambioIRPF(string BBDD, int Empresa, int Candidato, int Trabajador, string CodSolicitud, string IrpfSolicitado, string EjercicioIRPF, string Usuario, string IP, string PIN, string Dispositivo, string Contraseña = "")
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var response = await client.PostAsync($"api/Redirect/AceptarSolicitudCambioIRPF?BBDD={EscapeQuery(BBDD)}&Empresa={Empresa}&Candidato={Candidato}&Trabajador={Trabajador}&CodSolicitud={EscapeQuery(CodSolicitud)}&IrpfSolicitado={EscapeQuery(IrpfSolicitado)}&EjercicioIRPF={EscapeQuery(EjercicioIRPF)}&Usuario={EscapeQuery(Usuario)}&IP={EscapeQuery(IP)}&PIN={EscapeQuery(PIN)}&Dispositivo={EscapeQuery(Dispositivo)}&Contraseña={EscapeQuery(Contraseña)}", null);

                if (response.IsSuccessStatusCode)
                {
                    var responseDevuelto = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    return responseDevuelto;
                }
                else
                {
                    return "KO-Ha ocurrido un problema inesperado intentando realizar la Solicitud de Cambio de % Mínimo de IRPF.";
                }

            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message;
            }
        }

    }
}
