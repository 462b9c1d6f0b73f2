/*
 * Wraps the backend's login-related HTTP calls and stores the result of a login in the settings
 * service. The constructor builds one HttpClient from the "Settings" configuration section and the
 * stored access token, and every request method uses that client with relative "api/..." paths.
 * GetLoginAsync posts either credentials or a token and returns one Login or a list of them.
 * GuardarDatosSesion takes a Login, copies its fields into settings, sets the app theme, publishes
 * it on the main page and maintains the saved list of database/company accounts. The other methods
 * fetch the recovery email, a user's databases and companies and pending-document status, or
 * change or check a password, returning fallback values instead of throwing.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using DevExpress.Maui.Core.Internal;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Text;

namespace EvvoVan.Services.Data
{
    public class DataLogin : IDataLogin
    {
        /// <summary>
        /// Same object as App.miMainPage.SettingsService, so values written here are visible
        /// through either reference.
        /// </summary>
        private ISettingsService _settingsService;
        /// <summary>
        /// Read once from configuration. GetLoginAsync uses it to decide which database/company
        /// fields to send and whether the response is a list or a single Login.
        /// </summary>
        string sParticularidades;
        /// <summary>
        /// One client per instance. Its default Authorization header is shared by every call made
        /// through it.
        /// </summary>
        private HttpClient client;
        Login login;
        public DataLogin()
        {
            try
            {
                client = new HttpClient();

                // The settings service is read before the configuration, so a failure here leaves
                // both the settings reference and the base address unset. The empty catch below
                // then lets construction succeed anyway.
                _settingsService = App.miMainPage.SettingsService;
                AppSettings appSettings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();
                sParticularidades = appSettings.Particularidades;
                // The trailing slash makes relative paths such as "api/Loginapp" append to the
                // configured URL instead of replacing its last segment.
                client.BaseAddress = new Uri(appSettings.APIBackendUrl + "/");
                // With no stored token, requests go out without an Authorization header until
                // UpdatePWD or ComprobarContraseña set one.
                if (!string.IsNullOrWhiteSpace(_settingsService.TokenAcceso))
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns dynamic. With no token and one of the two list-type particularidades values, the
        /// result is List&lt;Login&gt;; otherwise it is a single Login. On an HTTP error or
        /// exception, it is a Login whose Mensaje holds the error text. A null result comes only
        /// from the early check below, so callers must test both the type and Mensaje.
        /// </summary>
        public async Task<dynamic> GetLoginAsync(String usu, string pass, string token = "", System.Threading.CancellationTokenSource tokenSource = null)
        {
            FuncionesGlobales fg = new FuncionesGlobales();
            List<Login> loginResponses = new List<Login>();
            Login loginResponse = new Login();
            try
            {
                
                if (usu == null || pass == null)
                {
                    // Missing credentials stop the call only when token is exactly "". A null
                    // token passes through, and the credential branch is then taken because
                    // IsNullOrEmpty treats null as empty.
                    if (token == "")
                    {
                        return null;
                    }
                }
                string uriString;
                Login ologin = new Login();

                // Database and company are decided only for credential logins. A token login sends
                // only TokenAcceso and leaves those fields at Login's own defaults.
                if (string.IsNullOrEmpty(token))
                {
                    ologin.Especialistas = false;
                    if (sParticularidades == "TELSAZO")
                    {
                        ologin.BBDDLogin = "";
                        ologin.EmpresaLogin = "";
                    }
                    else if (sParticularidades == "ESPECIALISTAS")
                    {
                        ologin.BBDDLogin = "";
                        ologin.EmpresaLogin = "";
                        ologin.Especialistas = true;
                    }
                    else if (!string.IsNullOrEmpty(sParticularidades) && sParticularidades != "ZENVITO" && sParticularidades != "VELTAREN" && sParticularidades != "ELNETEC" && sParticularidades != "ATTITUDE" && sParticularidades != "ALBEVIO")
                    {
                        ologin.BBDDLogin = _settingsService.BBDD.ToString();
                        ologin.EmpresaLogin = _settingsService.Empresa.ToString();
                    }
                 }
                if (!string.IsNullOrEmpty(token))
                {
                    ologin.TokenAcceso = token;
                    uriString = "api/Loginapp";
                }
                else
                {
                    ologin.Usuario = usu;
                    // The password is sent as FuncionesGlobales.Encrypt output, never as typed.
                    // Both branches post to the same endpoint and differ only in the body.
                    ologin.Password = fg.Encrypt(pass);
                    uriString = "api/Loginapp";
                }

                var httpContent = new StringContent(JsonConvert.SerializeObject(ologin), Encoding.UTF8,"application/json");
                // A null tokenSource falls back to CancellationToken.None, so the request can then
                // only end by completing or by the client's own timeout.
                HttpResponseMessage response = await client.PostAsync(uriString, httpContent, tokenSource?.Token ?? System.Threading.CancellationToken.None);
                if (response.IsSuccessStatusCode)
                {
                    String jsonResult = await response.Content.ReadAsStringAsync();
                    // The response shape follows the same rule as the request: only a credential
                    // login with one of the two list-type values expects a JSON array.
                    if(string.IsNullOrEmpty(token) && (sParticularidades == "TELSAZO" || sParticularidades == "ESPECIALISTAS")){
                        loginResponses = JsonConvert.DeserializeObject<List<Login>>(jsonResult);
                        return loginResponses;
                    }
                    else
                    {
                        loginResponse = JsonConvert.DeserializeObject<Login>(jsonResult);
                        return loginResponse;
                    }
                }
                else
                {
                    loginResponse.Mensaje = "Ha ocurrido un imprevisto, inténtalo de nuevo más tarde";
                    return loginResponse;
                }
            }
            catch (Exception ex)
            {
                loginResponse.Mensaje = ex.Message;
                return loginResponse;
            }
        }
        /// <summary>
        /// Without bMultilogin, only the user is sent. With it, database and company are sent as
        /// well so the server can tell apart accounts that share a user name. Every value is
        /// URL-escaped and null becomes "". On success the server's JSON string is returned
        /// unchanged. On failure the result starts with "KO;", not the "KO-" used by the password
        /// methods.
        /// </summary>
        public async Task<string> GetEmailRecuperaciónAsync(string usu, bool bMultilogin = false, string sBaseDatos = "", string sEmpresa = "")
        {
            string result = "";
            try
            {
                if (!bMultilogin)
                {
                    String jsonResult = await client.GetStringAsync("api/login?usuario=" + Uri.EscapeDataString(usu ?? ""));
                    result = JsonConvert.DeserializeObject<string>(jsonResult);
                }
                else
                {
                    String jsonResult = await client.GetStringAsync("api/login?BBDD=" + Uri.EscapeDataString(sBaseDatos ?? "") + "&Empresa=" + Uri.EscapeDataString(sEmpresa ?? "") + "&usuario=" + Uri.EscapeDataString(usu ?? ""));
                    result = JsonConvert.DeserializeObject<string>(jsonResult);
                    return result;
                }

                return result;
            }
            catch (Exception ex)
            {
                return "KO" + ";" + "No se ha podido enviar el email de recuperación, " + ex.Message;
            }
        }
        /// <summary>
        /// Failures are swallowed, so an empty list can mean no accounts or a failed request. The
        /// query sends fixed API credentials along with the escaped user.
        /// </summary>
        public async Task<List<BBDDEmpresa>> GetEmpresasBBDDPorUsu(string usuario)
        {
            List<BBDDEmpresa> listEmpresasBBDD = new List<BBDDEmpresa>();
            try
            {
                var json = await client.GetStringAsync("api/GetEmpresasBBDDPorUsu?APIUsu=API_USER_PLACEHOLDER&APIPWD=API_PASSWORD_PLACEHOLDER&Usu=" + Uri.EscapeDataString(usuario ?? ""));
                // Deserialization runs on the thread pool to keep a large payload off the calling
                // thread.
                listEmpresasBBDD = await Task.Run(() =>JsonConvert.DeserializeObject<List<BBDDEmpresa>>(json));

            }
            catch (Exception ex)
            {
                
            }
            return listEmpresasBBDD;
        }
        /// <summary>
        /// Uses the same "api/login" path as the recovery email, distinguished only by query
        /// parameters. Returns true only when the server's string is "S" in either case, for
        /// example "s" or "S". Anything else, including an error, gives false.
        /// </summary>
        public async Task<bool> GetDocumentosPendientes(int empresa, int trabajador)
        {
            var bResp = false;
            try
            {
                var json = await client.GetStringAsync("api/login?empresa=" + empresa + "&trabajador=" + trabajador);
                var sResult = await Task.Run(() => JsonConvert.DeserializeObject<string>(json));
                if (sResult.ToUpper() == "S"){
                    bResp = true;
                }
            }
            catch (Exception)
            {
            }
            return bResp;
        }
        /// <summary>
        /// Assignments run in order with no rollback. If a parse fails, for example when BBDDLogin
        /// is not numeric, the catch ends the method with the earlier settings already written and
        /// the theme, main page and account list unchanged. The ModoOscuro parameter is not read;
        /// the theme follows login.ModoOscuro.
        /// </summary>
        public void GuardarDatosSesion(Login login, bool MantenerSesionActiva = true,bool ModoOscuro = false)
        {
            bool MuestraEmpresas = false;
            try
            {
                _settingsService.CodigoCandidato = Int32.Parse(login.Codigo.ToString());
                _settingsService.Usuario = login.Usuario;
                _settingsService.Password = login.Password;
                _settingsService.BBDD = Int32.Parse(login.BBDDLogin);
                _settingsService.Empresa = Int32.Parse(login.Empresa.ToString());
                _settingsService.EmpresaOfertas = Int32.Parse(login.EmpresaOfertas.ToString());
                _settingsService.EsTrabajador = login.EsTrabajador;
                _settingsService.EmailVerificado = login.EmailVerificado;
                _settingsService.SessionActiva = MantenerSesionActiva;
                _settingsService.RecibeNotificaciones = login.RecibeNotificaciones;
                // Non-workers are stored with Trabajador 0 whatever the server sent.
                _settingsService.Trabajador = login.EsTrabajador ? login.Trabajador : 0;
                _settingsService.NombreCandidato = string.IsNullOrWhiteSpace(login.NombreCandidato) ? "-- Sin especificar --" : login.NombreCandidato;
                _settingsService.TokenAcceso = login.TokenAcceso;
                // The server's "KO" image value is stored as an empty string, so readers see
                // either a real value or nothing.
                _settingsService.ImagenCandidato = login.ImagenCandidato == "KO" ? "" : login.ImagenCandidato;
                _settingsService.HayContactar = login.HayContactar;
                _settingsService.NombreContactar = login.NombreContactar;
                // The login gives the limit in MB; the pages that check a file compare its bytes.
                _settingsService.TamanyoMaximoSubida = login.TamanyoMaximoSubida * 1024 * 1024;
                _settingsService.PermiteModificarTrabajador = login.PermiteModificarTrabajador;
                _settingsService.Particularidades = login.Particularidades;
                _settingsService.HayOfertas = login.HayOfertas;
                _settingsService.NombreOfertas = login.NombreOfertas;
                _settingsService.HayDocumentosPendientesFirma = login.HayDocumentosPendientesFirma;
                _settingsService.HayFirma = login.HayFirma;
                _settingsService.HayDocumentos = login.HayDocumentos;
                _settingsService.OcultarNominas = login.OcultarNominas;
                _settingsService.OcultarCertificado = login.OcultarCertificado;
                _settingsService.HayDocumentosTrabajador = login.HayDocumentosTrabajador;
                _settingsService.NombreOtrosModulos = login.NombreOtrosModulos;
                _settingsService.LinkOtrosModulos = (login.LinkOtrosModulos == null) ? "" : login.LinkOtrosModulos;
                _settingsService.NombreOtrosModulos2 = login.NombreOtrosModulos2;
                _settingsService.LinkOtrosModulos2 = (login.LinkOtrosModulos2 == null) ? "" : login.LinkOtrosModulos2;
                _settingsService.HayVestuario = login.HayVestuario;
                _settingsService.HayIRPF = login.HayIRPF;
                _settingsService.HayPartesProduccion = login.HayPartesProduccion;
                _settingsService.HaySolicitudesNET4 = login.HaySolicitudesNET4;
                _settingsService.HayVideosWeb = login.HayVideosWeb;
                _settingsService.HayPresencias = login.HayPresencias;
                _settingsService.HayPartes = login.HayPartes;
                _settingsService.HayFichajes = login.HayFichajes;
                _settingsService.HayConsultaFichajes = login.HayConsultaFichajes;
                _settingsService.HayNotificacionesPendientes = login.HayNotificacionesPendientes;
                _settingsService.HayValidaPresencias = login.HayValidaPresencias;
                _settingsService.HayPresenciasPendientesValidacion = login.HayPresenciasPendientesValidacion;
                _settingsService.HayCalendario = login.HayCalendario;
                _settingsService.UsaModoSeguro = login.UsaModoSeguro;
                _settingsService.UsaSeguridadWebEncriptada = login.UsaSeguridadWebEncriptada;
                // Personalised password rules only apply on top of encrypted web security.
                // However, the min/max lengths below test the login's own personalised flag, not
                // this gated value.
                _settingsService.UsaSeguridadWebEncriptadaPersonalizada = (login.UsaSeguridadWebEncriptada) ? login.UsaSeguridadWebEncriptadaPersonalizada : false;
                // For example, with the personalised flag false, both limits are stored as 0
                // regardless of what the server returned.
                _settingsService.MinCaracteresContraseña = (login.UsaSeguridadWebEncriptadaPersonalizada) ? login.MinCaracteresContraseña : 0;
                _settingsService.MaxCaracteresContraseña = (login.UsaSeguridadWebEncriptadaPersonalizada) ? login.MaxCaracteresContraseña : 0;
                _settingsService.AsistenteFirma = login.AsistenteFirma;
                _settingsService.UsaEnvioPINFirmaViaEmail = login.UsaEnvioPINFirmaViaEmail;
                _settingsService.Movil = login.Movil;
                _settingsService.Email = login.Email;
                _settingsService.UsaFirmaPDFVisUnico = login.UsaFirmaPDFVisUnico;
                _settingsService.UsaNoPermitirFirmaFueraPlazo = login.UsaNoPermitirFirmaFueraPlazo;
                _settingsService.DiasPermitidosParaFirmarContrato = login.DiasPermitidosParaFirmarContrato;
                _settingsService.TextoRecNoObligatorio = login.TextoRecNoObligatorio;
                _settingsService.TextoRecObligatorio = login.TextoRecObligatorio;
                _settingsService.MetodoFirma = login.MetodoFirma;
                _settingsService.ModoOscuro = login.ModoOscuro;
                _settingsService.MetodoFirma3Visualizando = login.MetodoFirma3Visualizando;
                _settingsService.TextoUltimoRegistro = (login.TextoUltimoRegistro == null) ? "" : login.TextoUltimoRegistro;
                _settingsService.EnvioOTPSmsEmail = login.EnvioOTPSmsEmail;
                _settingsService.PIOActivado = login.PIOActivado;
                _settingsService.SolicitarCambioContra = login.SolicitarCambioContra;

                // The company name comes from the main page, not from the server response, and is
                // copied into any new saved-account entry below.
                login.NombreEmpresa = App.miMainPage.NombreEmpresaActualParaCambioConexion;

                MuestraEmpresas = login.MuestraEmpresas != null && login.MuestraEmpresas == "S" ? true : false;
                _settingsService.MuestraEmpresas = MuestraEmpresas;

                // Null maps and calendars leave the previously stored JSON in place rather than
                // clearing it.
                if (login.MapaOfertas != null)
                {
                    _settingsService.MapaOfertas = JsonConvert.SerializeObject(login.MapaOfertas);
                }
                if(login.CalendarioHoy != null)
                {
                    _settingsService.CalendarioHoy = JsonConvert.SerializeObject(login.CalendarioHoy);
                }
                if (login.ModoOscuro)
                {
                    Application.Current.UserAppTheme = Microsoft.Maui.ApplicationModel.AppTheme.Dark;
                }
                else
                {
                    Application.Current.UserAppTheme = Microsoft.Maui.ApplicationModel.AppTheme.Light;
                }


                // The main page holds the same Login instance, including the NombreEmpresa just
                // overwritten.
                App.miMainPage.Login = login;

                // Saved accounts are keyed by database, company and candidate code. The list is
                // always written back through the setting after it is changed.
                if (MuestraEmpresas)
                {
                    if(_settingsService.BBDDEmpresasGuardadas != null && _settingsService.BBDDEmpresasGuardadas.Count > 0)
                    {
                        // A new key is appended with the current token. Duplicates are avoided
                        // because this lookup uses the same three values.
                        if(_settingsService.BBDDEmpresasGuardadas.FirstOrDefault(h => h.BBDD == Int32.Parse(login.BBDDLogin) && h.Empresa == login.Empresa && h.CodigoCandidato == login.Codigo) == null)
                        {
                            List<BBDDEmpresa> lLista = _settingsService.BBDDEmpresasGuardadas;
                            lLista.Add(new BBDDEmpresa { BBDD = Int32.Parse(login.BBDDLogin), Empresa = login.Empresa, NombreEmpresa = login.NombreEmpresa, Usuario = login.Usuario, TokenUsuario = login.TokenAcceso, CodigoCandidato = Int32.Parse(login.Codigo.ToString()) });
                            _settingsService.BBDDEmpresasGuardadas = lLista;
                        }
                        else
                        {
                            var lList = _settingsService.BBDDEmpresasGuardadas;
                            // The settings values were set from this same login above, so this
                            // finds the entry the lookup just matched. Only its token is
                            // refreshed.
                            var index = lList.IndexOf(h => h.BBDD == App.miMainPage.SettingsService.BBDD && h.Empresa == App.miMainPage.SettingsService.Empresa && h.CodigoCandidato == App.miMainPage.SettingsService.CodigoCandidato);

                            if (index >= 0)
                            {
                                lList[index].TokenUsuario = login.TokenAcceso;
                            }
                            _settingsService.BBDDEmpresasGuardadas = lList;
                        }

                    }
                    else if(_settingsService.BBDDEmpresasGuardadas == null || _settingsService.BBDDEmpresasGuardadas.Count <= 0)
                    {
                        List<BBDDEmpresa> lLista = new List<BBDDEmpresa>();
                        lLista.Add(new BBDDEmpresa { BBDD = Int32.Parse(login.BBDDLogin), Empresa = login.Empresa, NombreEmpresa = login.NombreEmpresa, Usuario = login.Usuario, TokenUsuario = login.TokenAcceso, CodigoCandidato = Int32.Parse(login.Codigo.ToString()) });
                        _settingsService.BBDDEmpresasGuardadas = lLista;
                    }
                }
                // Not awaited: the method returns while the notification token is still being
                // sent, and any error there does not reach this catch.
                Task.Run(() =>
                {
                    App.miMainPage.fg.EnvioTokenNotificacionesAsync();
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Resets the Authorization header to the currently stored token first, because a login
        /// after construction may have replaced it. Returns the server's string on success;
        /// otherwise returns "KO-" followed by a message.
        /// </summary>
        public async Task<string> UpdatePWD(string BBDD, int Empresa, int Candidato,string Usuario, string PWD)
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                HttpResponseMessage response = await client.GetAsync($"api/UpdatePWD?BBDD={Uri.EscapeDataString(BBDD ?? "")}&Empresa={Empresa}&Candidato={Candidato}&Usuario={Uri.EscapeDataString(Usuario ?? "")}&PWD={Uri.EscapeDataString(PWD ?? "")}");
                if (response.IsSuccessStatusCode)
                {
                    String jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<string>(jsonResult);
                }
                else
                {
                    return "KO-Ha ocurrido un problema inesperado intentando actualizar tu contraseña.";
                }
            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message.ToString();
            }          
        }


        /// <summary>
        /// Follows the same pattern as UpdatePWD: refresh the bearer token, send the escaped values
        /// as query parameters, and return the server's string or a "KO-" prefixed message.
        /// </summary>
        public async Task<string> ComprobarContraseña(string BBDD, int Empresa, int Candidato, string Usuario, string Contraseña)
        {
            try
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                HttpResponseMessage response = await client.GetAsync($"api/ComprobarContraseña?BBDD={Uri.EscapeDataString(BBDD ?? "")}&Empresa={Empresa}&Candidato={Candidato}&Usuario={Uri.EscapeDataString(Usuario ?? "")}&Contraseña={Uri.EscapeDataString(Contraseña ?? "")}");
                if (response.IsSuccessStatusCode)
                {
                    String jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<string>(jsonResult);
                }
                else
                {
                    return "KO-Ha ocurrido un problema inesperado intentando comprobar tu contraseña.";
                }
            }
            catch (Exception ex)
            {
                return "KO-" + ex.Message.ToString();
            }
        }
    }
}
