/*
 * Calls the backend's Register endpoints used during sign-up. These load the identifier types and
 * the privacy text, check whether a user name or NIF is accepted, post the new user, and request
 * the welcome email or the CV information. Unlike the other data classes here, the bearer header
 * is set only once, in the constructor, and only if a token already exists. Failures don't throw.
 * The type list falls back to the last cached list, the privacy text to an empty string, and the
 * validity checks to false. The string-returning methods return a message beginning with "KO".
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Models.Register;
using EvvoVan.Services;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace EvvoVan.Services.Data
{
    public class DataRegister : IDataRegister
    {

        // Initialize the client for the API 
        private ISettingsService _settingsService;
        /// <summary>
        /// Unlike the other data classes, no method here refreshes this client's Authorization
        /// header.
        /// </summary>
        HttpClient client;

        /// <summary>
        /// Kept across calls. If a later fetch fails, GetTiposNIF returns the list from the last
        /// successful call, or the empty list created in the constructor.
        /// </summary>
        private List<TipoIdentificador> typesNIF;

        // Constructor where the HTTP client is initialized and URL and Token for API 
        public DataRegister()
        {
            client = new HttpClient();
            _settingsService = App.miMainPage.SettingsService;
            var settings = ((Microsoft.Extensions.Configuration.IConfiguration)MauiProgram.Services.GetService(typeof(Microsoft.Extensions.Configuration.IConfiguration)))!.GetRequiredSection("Settings").Get<AppSettings>();

            client.BaseAddress = new Uri(settings.APIBackendUrl + "/");
            // With no token yet, no Authorization header is set at all, rather than one with an
            // empty bearer value.
            if (!String.IsNullOrWhiteSpace(_settingsService.TokenAcceso))
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            }

            typesNIF = new List<TipoIdentificador>();
        }

        private static string EscapeQuery(string value) => Uri.EscapeDataString(value ?? string.Empty);

        /// <summary>
        /// The reply is decoded twice: first as a JSON string, then that string's content as a list
        /// of TipoIdentificador. For example, a body of "\"[{...}]\"" first yields [{...}], which
        /// is then parsed into the list.
        /// </summary>
        public async Task<List<TipoIdentificador>> GetTiposNIF()
        {
            try
            {
                var response = client.GetStringAsync("api/Register/GetTiposIdentificador").Result;

                var responseDevuelto = Task.Run(() => JsonConvert.DeserializeObject<string>(response)).Result;

                typesNIF = Task.Run(() => JsonConvert.DeserializeObject<List<TipoIdentificador>>(responseDevuelto)).Result;
            }
            catch (Exception)
            {
            }

            return typesNIF;
        }

        /// <summary>
        /// Returns an empty string on any failure, so a failed call looks the same as an empty
        /// notice.
        /// </summary>
        public async Task<string> GetRGPD()
        {
            var value = "";

            try
            {
                var json = client.GetStringAsync("api/Register/GetRGPD").Result;

                value = JsonConvert.DeserializeObject<string>(json);
            }
            catch (Exception)
            {
            }

            return value;
        }

        /// <summary>
        /// Returns true only when the decoded reply is exactly "OK", compared case-sensitively. Any
        /// other text, a null reply, or a non-success status (which makes GetStringAsync throw)
        /// gives false.
        /// </summary>
        public bool GetValidUser(string user)
        {
            try
            {
                var response = client.GetStringAsync("api/Register/GetValidUser?usu=" + EscapeQuery(user)).Result;

                var responseDevuelto = Task.Run(() => JsonConvert.DeserializeObject<string>(response)).Result;

                if (responseDevuelto.Equals("OK"))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Follows the same rule as GetValidUser, applied to the NIF together with its identifier
        /// type.
        /// </summary>
        public bool GetValidNIF(string nif, string tipoiden)
        {
            try
            {
                var response = client.GetStringAsync("api/Register/GetNIFValido?NIF=" + EscapeQuery(nif) + "&TipoIden=" + EscapeQuery(tipoiden)).Result;

                var responseDevuelto = Task.Run(() => JsonConvert.DeserializeObject<string>(response)).Result;

                if (responseDevuelto.Equals("OK"))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Changes the given Register in place before sending it. Password, NIF and mobile are
        /// encrypted, and the user name and name fields are upper-cased, so the caller's object no
        /// longer holds the typed values afterwards. A null register returns null, not the KO
        /// message.
        /// </summary>
        public async Task<string> PostUsuarioAsync(Register register)
        {
            FuncionesGlobales funciones = new FuncionesGlobales();
            // This default is returned on a non-success status. The catch appends the exception
            // text to it after a space.
            string sResponseResgister = "KO;Lo sentimos, no se ha podido crear el usuario, inténtalo de nuevo más tarde.";

            try
            {
                if (register == null)
                {
                    return null;
                }

                register.Password = funciones.Encrypt(register.Password);
                // The NIF is upper-cased and then URL-encoded before encryption, so "x1234567l"
                // becomes "X1234567L" first. A mobile number with a leading + is encoded as %2b. A
                // null in any of these fields throws here and ends in the catch.
                register.NIF = funciones.Encrypt(HttpUtility.UrlEncode(register.NIF.ToUpper()));
                register.Movil = funciones.Encrypt(HttpUtility.UrlEncode(register.Movil));

                register.Usuario = register.Usuario.ToUpper();
                register.Apellido1 = register.Apellido1.ToUpper();
                register.Apellido2 = register.Apellido2.ToUpper();
                register.Nombre = register.Nombre.ToUpper();

                register.APIUsu = "API_USER_PLACEHOLDER";
                register.APIPWd = "API_PASSWORD_PLACEHOLDER";

                var stringContent = new StringContent(JsonConvert.SerializeObject(register), Encoding.UTF8, "application/json");

                var response = await client.PostAsync("api/register/PostUsuario", stringContent);

                if (response.IsSuccessStatusCode)
                {
                    sResponseResgister = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                }

            }
            catch (Exception ex)
            {
                sResponseResgister += " " + ex.Message;
            }

            return sResponseResgister;
        }

        /// <summary>
        /// Chooses the endpoint from the defaults. GetEmailBienvenidaSeguro is used only when both
        /// BBDD and Empresa differ from -1. If either is -1 (for example BBDD 3 and Empresa -1),
        /// the other endpoint is called with only the code.
        /// </summary>
        public async Task<string> GetEmailBienvenida(int codigo, int BBDD = -1, int Empresa = -1)
        {

            try
            {
                HttpResponseMessage response;

                if (BBDD != -1 && Empresa != -1){
                    response = await client.GetAsync($"api/Register/GetEmailBienvenidaSeguro?Codigo={codigo}&BBDD={BBDD}&Empresa={Empresa}");
                }
                else
                {
                    response = await client.GetAsync($"api/Register/GetEmailBienvenida?APIUsu=API_USER_PLACEHOLDER&APIPWD=API_PASSWORD_PLACEHOLDER&Codigo={codigo}");
                }
                
                if (response.IsSuccessStatusCode)
                {

                    return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());

                }
                else
                {
                    return "KO-Ha ocurrido un problema inesperado intentando enviar el email de verificación.";
                }

            }
            catch (Exception ex)
            {
                // Error prefixes differ in this method: the status branch uses "KO-" while this
                // catch uses "KO;".
                return "KO;" + ex.Message;
            }

        }


        /// <summary>
        /// Returns the decoded JSON string. Any failure returns "KO;" plus the exception text, and
        /// that includes a non-success status, because GetStringAsync throws in that case.
        /// </summary>
        public async Task<string> GetInfoCV()
        {

            try
            {
                var json = client.GetStringAsync("api/Register/GetInfoCV?APIUSU=API_USER_PLACEHOLDER&APIPWD=API_PASSWORD_PLACEHOLDER").Result;

                return Task.Run(() => JsonConvert.DeserializeObject<string>(json)).Result;
            }
            catch (Exception ex)
            {
                return "KO;" + ex.Message;
            }
        }
    }
}
