/*
 * Exposes a REST backend as one async method per endpoint: each method builds a relative URL,
 * sends a GET or POST through a single shared HttpClient and turns the JSON reply into a bool, a
 * string, a model object or an ObservableCollection. The constructor fixes the base address from
 * the "Settings" configuration section and sets a first bearer token. Every method except
 * GetHayDatosIRPF then rewrites the Authorization header from the settings service just before its
 * request. Failures are not thrown to callers; they come back as false, an empty or one-item list,
 * or a "KO-" prefixed message.
 */
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Text;

namespace EvvoVan.Services.Data;

/// <summary>
/// Apart from the HttpClient's default headers, no state changes between calls. Each method assigns
/// DefaultRequestHeaders.Authorization on the shared client, so two calls running at the same time
/// on one instance both send whichever token was written last.
/// </summary>
public class DataMisDatos : IDataMisDatos
{
    /// <summary>
    /// The concrete SettingsService taken from the main page; the cast in the constructor throws
    /// InvalidCastException if that property holds another implementation. Methods read
    /// TokenAcceso, BBDD, Empresa and CodigoCandidato from it at call time, so values changed there
    /// after construction are used by later calls.
    /// </summary>
    private SettingsService _settingsService;
    /// <summary>
    /// One HttpClient per instance. The constructor sets its BaseAddress, and afterwards only the
    /// Authorization header is changed.
    /// </summary>
    readonly HttpClient client;
    Login login;

    /// <summary>
    /// Each call sets the bearer token again, so a later user's calls carry that user's token.
    /// </summary>
    public DataMisDatos()
    {
        // Inicializar el cliente HTTP
        client = new HttpClient();

        // Obtener la configuración
        _settingsService = (SettingsService)App.miMainPage.SettingsService;

        // Resolves IConfiguration from the MAUI service provider and binds its "Settings" section
        // to AppSettings. GetRequiredSection throws when that section is missing, so construction
        // fails instead of leaving a client with no base address. The "/" appended to
        // APIBackendUrl on the next step matters because the URLs are relative: a base path
        // segment is kept only when the base ends in a slash, so "api/..." is added after it
        // rather than replacing it.
        var appSettings = ((IConfiguration)MauiProgram.Services.GetService(typeof(IConfiguration))).GetRequiredSection("Settings").Get<AppSettings>();

        // Configurar la dirección base del API
        client.BaseAddress = new Uri($"{appSettings.APIBackendUrl}/");

        // Configurar los encabezados necesarios
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);

        // Inicializar el objeto Login
        login = new Login();
    }

    /// <summary>
    /// Sends no query parameters, so which records are checked is left to the backend and the
    /// bearer token. The body must be a JSON string literal; the result is true only when that
    /// string is "S" in either case.
    /// </summary>
    public async Task<bool> GetHaySolicitudes()
    {
        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            // GetStringAsync throws HttpRequestException on a non-success status, so an error
            // status goes straight to the catch and becomes false instead of being inspected here.
            string response = await client.GetStringAsync("api/MisDatos/GetHaySolicitudes");

            // Deserialization runs as a thread-pool task, and the method blocks on .Result until
            // it finishes. A body of "s" in quotes yields the string s. A bare s without quotes is
            // not valid JSON, so the parse throws and the method returns false.
            var dSiNo = Task.Run(() =>
            {
                return JsonConvert.DeserializeObject<string>(response);
            }).Result;

            // ToUpper makes the test case-insensitive, so "s" and "S" both give true and any other
            // text gives false. If the body is JSON null, dSiNo is null and ToUpper throws
            // NullReferenceException, which the catch below turns into false.
            if (dSiNo.ToUpper().Equals("S"))
                return true;
            else
                return false;
        }
        catch (Exception)
        {
            // Network errors, error statuses and malformed JSON all map to false, so a caller
            // cannot tell a "no" answer from a failed request.
            return false;
        }

    }

    /// <summary>
    /// Uses the same "S" protocol as GetHaySolicitudes, but the backend is told which record to
    /// check through BBDD, Empresa and Codigo in the query. The values are interpolated into the
    /// URL as given.
    /// </summary>
    public async Task<bool> GetTrabajadorConFirmaDigitalAvanzada(string BBDD, int empresa, int codigo)
    {
        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            string response = await client.GetStringAsync($"api/IRPF/GetTrabajadorConFirmaDigitalAvanzada?BBDD={BBDD}&Empresa={empresa}&Codigo={codigo}");

            var dSiNo = Task.Run(() =>
            {
                return JsonConvert.DeserializeObject<string>(response);
            }).Result;

            // Case-insensitive as above; a JSON null body fails here with NullReferenceException
            // and is reported as false by the catch.
            if (dSiNo.ToUpper().Equals("S"))
                return true;
            else
                return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Deserializes inline rather than through Task.Run, but the outcome rules are the same: true
    /// only for "S" in either case; false for other text, for a JSON null body and for any request
    /// failure.
    /// </summary>
    public async Task<bool> GetCertificadoDiscapacidadObligatorio(string BBDD, int Empresa)
    {
        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            string response = await client.GetStringAsync($"api/IRPF/GetCertificadoDiscapacidadObligatorio?BBDD={BBDD}&Empresa={Empresa}");

            // A body that is not a JSON string literal makes DeserializeObject throw, which the
            // catch reports as false.
            var dSiNo = JsonConvert.DeserializeObject<string>(response);

            if (dSiNo.ToUpper().Equals("S"))
                return true;
            else
                return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// An empty or null BBDD is left out of the query entirely, so the backend receives only
    /// Empresa and CodCandidato in that case.
    /// </summary>
    public async Task<string> DeleteUsuario(int Empresa, int CodCandidato, string BBDD = "")
    {
        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            // Worked example: Empresa 1, CodCandidato 42 and BBDD "" give
            // "api/MisDatos/DeleteUsuarioXCod?Empresa=1&CodCandidato=42", while BBDD "X" adds
            // "&BBDD=X". The POST has a null body, and .Result blocks the calling thread until the
            // response arrives.
            var resultado = client.PostAsync($"api/MisDatos/DeleteUsuarioXCod?" +
                $"Empresa={Empresa}" +
                $"&CodCandidato={CodCandidato}" +
                $"{((BBDD != null && BBDD != "") ? "&BBDD=" + BBDD : "")}",
                null).Result;

            // PostAsync does not throw on error statuses, so the status is tested here explicitly.
            if (resultado.IsSuccessStatusCode)
            {
                // The backend's JSON string is returned unchanged, so success and its wording are
                // whatever the server reports. A non-JSON body throws and becomes "KO-" plus the
                // parser's message.
                return JsonConvert.DeserializeObject<string>(await resultado.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado intentando eliminar el usuario.";
            }

        }
        catch (Exception eError)
        {
            // All failure paths start with "KO-", so callers can detect errors with one prefix
            // test.
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Returns the contracts as a collection. A JSON null body becomes an empty collection through
    /// the ?? below. Any exception, including an error status raised by GetStringAsync, produces a
    /// one-item collection whose element is built from the "KO-" message, so callers must check the
    /// first item before treating the list as data.
    /// </summary>
    public async Task<ObservableCollection<ContratoActivo>> GetContratosActivos(string BBDD, int empresa, int trabajador)
    {
        ObservableCollection<ContratoActivo> contratoActivo;

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            string response = await client.GetStringAsync($"api/datos/GetContratosActivos?BBDD={BBDD}&Empresa={empresa}&Trabajador={trabajador}");

            // Without the ?? fallback, a JSON null body would return null instead of an empty
            // collection.
            contratoActivo = JsonConvert.DeserializeObject<ObservableCollection<ContratoActivo>>(response) ??
                new ObservableCollection<ContratoActivo>();
        }
        catch (Exception eError)
        {
            contratoActivo = new ObservableCollection<ContratoActivo>
            {
                new ContratoActivo("KO-" + eError.Message)
            };
        }

        return contratoActivo;
    }

    /// <summary>
    /// Posts with a null body; everything that selects the image goes in the query. Candidato is a
    /// long here, whereas DeleteUsuario takes an int.
    /// </summary>
    public async Task<string> DeleteImagen(string BBDD, int Empresa, long Candidato)
    {
        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var result = await client.PostAsync($"api/MisDatos/DeleteImagen?BBDD={BBDD}&Empresa={Empresa}&Candidato={Candidato}", null);

            // On success the backend's JSON string is passed through untouched; on an error status
            // a fixed "KO-" message is returned instead.
            if (result.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await result.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado intentando eliminar la imagen de usuario.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Only the image name and the attachment come from the caller. The database, company and
    /// candidate code are read from the settings service when the call is made. The return values
    /// do not use the "KO-" convention of the other methods: the result is "OK", or a message
    /// beginning "Ha ocurrido un imprevisto".
    /// </summary>
    public async Task<string> GetCargarImagen(string NombreImage, string Adjunto)
    {
        // This default is the value returned when the status is not a success, because that case
        // falls through the if below to the final return.
        string sResp = "Ha ocurrido un imprevisto, inténtalo de nuevo más tarde";

        try
        {
            ImagenPerfil oImagenPerfil = new ImagenPerfil()
            {
                BBDD = _settingsService.BBDD.ToString(),
                Empresa = _settingsService.Empresa,
                CodigoCandidato = _settingsService.CodigoCandidato,
                NombreImagen = NombreImage,
                AdjuntoImagen = Adjunto
            };

            // Serialized as a JSON object and sent as UTF-8 with an application/json content type.
            var resultado = new StringContent(JsonConvert.SerializeObject(oImagenPerfil), Encoding.UTF8, "application/json");

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var request = await client.PostAsync("api/MisDatos/PostActualizarImagen", resultado);

            if (request.IsSuccessStatusCode)
            {
                sResp = JsonConvert.DeserializeObject<string>(await request.Content.ReadAsStringAsync());
                // The comparison is exact and case-sensitive: "ok" or "OK " counts as failure and
                // is returned with the imprevisto prefix.
                if (sResp == "OK")
                {
                    return "OK";
                }
                else
                {
                    return "Ha ocurrido un imprevisto: " + sResp;
                }
            }
        }
        catch (Exception eEx)
        {
            // An exception, including a JSON parse failure of the reply, is reported with the same
            // prefix as a non-OK reply, followed by the exception message.
            return "Ha ocurrido un imprevisto: " + eEx.Message;
        }

        return sResp;
    }

    /// <summary>
    /// Unlike GetCargarImagen, the caller supplies the whole ImagenPerfil, the request goes to the
    /// api/datos route, and failures use the "KO-" prefix.
    /// </summary>
    public async Task<string> UpdateImagenCandidato(ImagenPerfil imagen)
    {
        try
        {
            var resultado = new StringContent(JsonConvert.SerializeObject(imagen), Encoding.UTF8, "application/json");
            var url = $"api/datos/PostActualizarImagen";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var result = await client.PostAsync(url, resultado);

            if (result.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await result.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al actualizar la imagen del candidado.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Returns the studies for one candidate. An error status makes GetStringAsync throw, and the
    /// catch returns the still-empty collection, so an empty result can mean either no studies or a
    /// failed request. A JSON null body sets estudios to null, and null is returned.
    /// </summary>
    public async Task<ObservableCollection<Estudio>> GetEstudios(string BBDD, int Empresa, long Candidato)
    {
        ObservableCollection<Estudio> estudios = new();

        try
        {
            var url = $"api/datos/GetEstudiosPorCodigo?BBDD={BBDD}&Empresa={Empresa}&Codigo={Candidato}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetStringAsync(url);

            // Deserialization runs on a thread-pool task, and this method blocks until it
            // completes; the assignment happens only after a successful parse, so the empty
            // default survives any failure.
            estudios = Task.Run(() =>
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Estudio>>(response);
            }).Result;

        }
        catch (Exception)
        {
            return estudios;
        }

        return estudios;
    }

    /// <summary>
    /// Fetches a catalog for the given database with the same empty-on-failure rule as GetEstudios;
    /// there is no "KO-" item in the list.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetNivelesEstudio(string BBDD)
    {
        ObservableCollection<ClaseGenerica> nivelEstudios = new();

        try
        {
            var url = $"api/datos/GetNivelEstudio?BBDD={BBDD}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetStringAsync(url);

            nivelEstudios = Task.Run(() =>
            {
                return JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(response);
            }).Result;

        }
        catch (Exception)
        {
            return nivelEstudios;
        }

        return nivelEstudios;
    }

    /// <summary>
    /// Nivel is sent as a string in the query, so the titles returned depend on that value.
    /// Failures yield the initial empty collection.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetTitulaciones(string BBDD, string Nivel)
    {
        ObservableCollection<ClaseGenerica> titulaciones = new();

        try
        {
            var url = $"api/datos/GetTitulacion?BBDD={BBDD}&Nivel={Nivel}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetStringAsync(url);

            titulaciones = Task.Run(() =>
            {
                return JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(response);
            }).Result;

        }
        catch (Exception)
        {
            return titulaciones;
        }

        return titulaciones;
    }

    /// <summary>
    /// The Estudio goes as a JSON body and only BBDD goes in the query. On success the backend's
    /// JSON string is returned as is; an error status gives a fixed "KO-" message.
    /// </summary>
    public async Task<string> AddEstudio(string BBDD, Estudio estudio)
    {
        try
        {
            var json = new StringContent(JsonConvert.SerializeObject(estudio), Encoding.UTF8, "application/json");
            var url = $"api/Datos/PostInsertarCandiEstudios?BBDD={BBDD}";

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, json);
            if (response.IsSuccessStatusCode)
            {
                string jsonResponse = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<string>(jsonResponse);
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al insertar el estudio.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Same shape as AddEstudio, using the update route; which record changes is decided by the
    /// data inside the serialized Estudio.
    /// </summary>
    public async Task<string> UpdateEstudio(string BBDD, Estudio estudio)
    {
        try
        {
            var json = new StringContent(JsonConvert.SerializeObject(estudio), Encoding.UTF8, "application/json");
            var url = $"api/Datos/PostActualizarCandiEstudios?BBDD={BBDD}";

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, json);
            if (response.IsSuccessStatusCode)
            {
                string jsonResponse = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<string>(jsonResponse);
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al actualizar el estudio.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Only the database and the ID travel, both in the query, with a null body.
    /// </summary>
    public async Task<string> DeleteEstudio(string BBDD, int codEstudio)
    {
        try
        {
            var url = $"api/Datos/PostEliminarCandiEstudios?BBDD={BBDD}&ID={codEstudio}";

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, null);
            if (response.IsSuccessStatusCode)
            {
                string jsonResponse = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<string>(jsonResponse);
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al eliminar el estudio.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Uses GetAsync instead of GetStringAsync, so an error status reaches the else branch rather
    /// than throwing. Errors are reported as a one-item list whose ClaseGenerica is built from a
    /// "KO-" message, not as an empty list.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetIdiomas(string BBDD)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetIdiomas?BBDD=" + BBDD);

            if (response.IsSuccessStatusCode)
            {
                // A JSON null body makes result null here, and null is returned to the caller.
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener los idiomas."));
            }
        }
        catch (Exception eError)
        {
            // The collection is cleared before adding the error item, so the returned list holds
            // exactly one element in the failure case.
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// This overload takes a company and a candidate and returns that candidate's language entries
    /// rather than the catalog. It follows the same one-"KO-"-item error rule.
    /// </summary>
    public async Task<ObservableCollection<Idioma>> GetIdiomas(string BBDD, int Empresa, long Candidato)
    {
        ObservableCollection<Idioma> result = new();

        try
        {
            var url = $"api/Datos/GetIdiomasPorCodigo?BBDD={BBDD}&Empresa={Empresa}&Codigo={Candidato}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<Idioma>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new Idioma("KO-Ha ocurrido un problema inesperado intentando obtener los idiomas del candidato."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new Idioma("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// Posts the serialized Idioma with BBDD in the query and passes the backend's JSON string back
    /// on success.
    /// </summary>
    public async Task<string> AddIdioma(string BBDD, Idioma Idioma)
    {
        try
        {
            var resultado = new StringContent(JsonConvert.SerializeObject(Idioma), Encoding.UTF8, "application/json");
            var url = $"api/datos/PostInsertarCandiIdioma?BBDD={BBDD}";

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, resultado);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado intentando añadir el idioma del usuario.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Same as AddIdioma but sent to the update route; the record to change is identified by fields
    /// inside the serialized Idioma.
    /// </summary>
    public async Task<string> UpdateIdioma(string BBDD, Idioma Idioma)
    {
        try
        {
            var resultado = new StringContent(JsonConvert.SerializeObject(Idioma), Encoding.UTF8, "application/json");
            var url = $"api/datos/PostActualizarCandiIdioma?BBDD={BBDD}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, resultado);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado intentando actualizar el idioma del usuario.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Deletes by ID alone plus the database, with a null body.
    /// </summary>
    public async Task<string> DeleteIdioma(string BBDD, int ID)
    {
        try
        {
            var url = $"api/datos/PostEliminarCandiIdioma?BBDD={BBDD}&ID={ID}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, null);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado intentando eliminar el idioma del usuario.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Same "S" check as GetHaySolicitudes: no query parameters, case-insensitive, and false for
    /// any failure or JSON null.
    /// </summary>
    public async Task<bool> GetHayVestuario()
    {
        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            string response = await client.GetStringAsync("api/MisDatos/GetHayVestuario");

            var dSiNo = Task.Run(() =>
            {
                return JsonConvert.DeserializeObject<string>(response);
            }).Result;

            if (dSiNo.ToUpper().Equals("S"))
                return true;
            else
                return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// All three query values come from the settings service at call time rather than from
    /// parameters. Failures return the empty collection, and a JSON null body returns null.
    /// </summary>
    public async Task<ObservableCollection<Vestuario>> GetVestuario()
    {
        ObservableCollection<Vestuario> vestuario = new();

        try
        {
            // BBDD, Empresa and CodigoCandidato are formatted by string interpolation, so each
            // one's ToString form is what the backend receives.
            var url = $"api/datos/GetVestuario?BBDD={_settingsService.BBDD}&Empresa={_settingsService.Empresa}&Codigo={_settingsService.CodigoCandidato}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetStringAsync(url);

            vestuario = Task.Run(() =>
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Vestuario>>(response);
            }).Result;

        }
        catch (Exception)
        {
            return vestuario;
        }

        return vestuario;
    }

    /// <summary>
    /// The Vestuario object is the JSON body, while the target database, company and candidate come
    /// from the settings service in the query. Success returns the backend's string; failures
    /// return "KO-" messages.
    /// </summary>
    public async Task<string> UpdateVestuario(Vestuario vestuario)
    {
        try
        {
            var resultado = new StringContent(JsonConvert.SerializeObject(vestuario), Encoding.UTF8, "application/json");

            var url = $"api/datos/PostActualizarVestuario?BBDD={_settingsService.BBDD}&Empresa={_settingsService.Empresa}&Codigo={_settingsService.CodigoCandidato}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var result = await client.PostAsync(url, resultado);

            if (result.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await result.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al actualizar el currículum.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Same empty-on-failure pattern as GetEstudios, using the experience route; a JSON null body
    /// returns null.
    /// </summary>
    public async Task<ObservableCollection<Experiencia>> GetExperiencia(string BBDD, int Empresa, long Candidato)
    {
        ObservableCollection<Experiencia> experiencias = new();

        try
        {
            var url = $"api/datos/GetExperienciaPorCodigo?BBDD={BBDD}&Empresa={Empresa}&Codigo={Candidato}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetStringAsync(url);

            experiencias = Task.Run(() =>
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Experiencia>>(response);
            }).Result;

        }
        catch (Exception)
        {
            return experiencias;
        }

        return experiencias;
    }

    /// <summary>
    /// Catalog lookup with the one-"KO-"-item error convention; an error status is handled in the
    /// else branch because GetAsync does not throw on it.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetETTs(string BBDD)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetETT?BBDD=" + BBDD);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener las ETTs."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// Same catalog pattern against the GetAreaFun route.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetAreasFuncionales(string BBDD)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetAreaFun?BBDD=" + BBDD);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener las áreas funcionales."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// Same catalog pattern against the GetSectores route.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetSectores(string BBDD)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetSectores?BBDD=" + BBDD);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener los sectores."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// Same catalog pattern against the GetPuestos route.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetPuestos(string BBDD)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetPuestos?BBDD=" + BBDD);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener los puestos."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// Serializes the Experiencia into the body with BBDD in the query; an error status becomes a
    /// fixed "KO-" text, and an exception becomes "KO-" plus its message.
    /// </summary>
    public async Task<string> AddExperiencia(string BBDD, Experiencia experiencia)
    {
        try
        {
            var json = new StringContent(JsonConvert.SerializeObject(experiencia), Encoding.UTF8, "application/json");

            var url = $"api/Datos/PostInsertarCandiExperiencia?BBDD={BBDD}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, json);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al insertar la experiencia.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Update variant of AddExperiencia; the record is identified by fields inside the serialized
    /// Experiencia.
    /// </summary>
    public async Task<string> UpdateExperiencia(string BBDD, Experiencia experiencia)
    {
        try
        {
            var json = new StringContent(JsonConvert.SerializeObject(experiencia), Encoding.UTF8, "application/json");

            var url = $"api/Datos/PostActualizarCandiExperiencia?BBDD={BBDD}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, json);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al actualizar la experiencia.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Deletes by ID in the query with an empty body, reading the reply as a JSON string on
    /// success.
    /// </summary>
    public async Task<string> DeleteExperiencia(string BBDD, int codExperiencia)
    {
        try
        {
            var url = $"api/Datos/PostEliminarCandiExperiencia?BBDD={BBDD}&ID={codExperiencia}";

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, null);
            if (response.IsSuccessStatusCode)
            {
                string jsonResponse = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<string>(jsonResponse);
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al eliminar la experiencia.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// This method does not assign an Authorization header, so it sends whatever header the
    /// constructor or the latest call on this instance set. The codigo argument travels as the
    /// query parameter named solicitud. The result is true only for "S" in either case.
    /// </summary>
    public async Task<bool> GetHayDatosIRPF(string BBDD, int empresa, int codigo)
    {
        try
        {
            string response = await client
                .GetStringAsync($"api/MisDatos/GetHayDatosIRPF?empresa={empresa}&solicitud={codigo}&BBDD={BBDD}");

            var dSiNo = Task.Run(() =>
            {
                return JsonConvert.DeserializeObject<string>(response);
            }).Result;

            if (dSiNo.ToUpper().Equals("S"))
                return true;
            else
                return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// On success, returns the deserialized DatosIRPF, which is null for a JSON null body. On an
    /// error status or an exception, returns a DatosIRPF built from a "KO-" message, so callers
    /// inspect the object rather than catching.
    /// </summary>
    public async Task<DatosIRPF> GetDatosIRPF(string BBDD, int Empresa, int Codigo)
    {
        try
        {
            var url = $"api/IRPF/GetDatosIRPF?BBDD={BBDD}&Empresa={Empresa}&Codigo={Codigo}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<DatosIRPF>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return new DatosIRPF("KO-Ha ocurrido un problema inesperado intentando obtener los datos para IRPF.");
            }
        }
        catch (Exception eError)
        {
            return new DatosIRPF("KO-" + eError.Message);
        }
    }

    /// <summary>
    /// Sends the DatosIRPF as the JSON body and the signing data in the query. The SessionID is
    /// derived from the TokenAcceso parameter, while the Authorization header still comes from the
    /// settings service, so the two can differ if the caller passes a different token.
    /// </summary>
    public async Task<string> UpdateDatosIRPF(string BBDD, int Empresa, int Codigo,
                                              int Trabajador, string PIN, string Password,
                                              string TokenAcceso, string IP, string Usuario,
                                              DatosIRPF DatosIRPF)
    {
        try
        {
            var json = new StringContent(JsonConvert.SerializeObject(DatosIRPF), Encoding.UTF8, "application/json");

            // PIN, Password, IP and Usuario go through Uri.EscapeDataString, with null sent as an
            // empty value. The SessionID is rewritten instead: backslash and "/" become "_", "+"
            // becomes "-", and "=" is removed. Example: a token "a/b+c==" is sent as "a_b-c". A
            // null TokenAcceso throws NullReferenceException here, which the catch returns as
            // "KO-" plus its message.
            var url = $"api/IRPF/PostEnviarYFirmar145?" +
                $"BBDD={BBDD}&" +
                $"Empresa={Empresa}&" +
                $"Codigo={Codigo}&" +
                $"Trabajador={Trabajador}&" +
                $"PIN={Uri.EscapeDataString(PIN ?? "")}&" +
                $"Password={Uri.EscapeDataString(Password ?? "")}&" +
                $"SessionID={TokenAcceso.Replace('\\', '_').Replace('/', '_').Replace('+', '-').Replace("=", "")}&" +
                $"IP={Uri.EscapeDataString(IP ?? "")}&" +
                $"Usuario={Uri.EscapeDataString(Usuario ?? "")}";

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, json);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al actualizar los datos para IRPF.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// The result starts as an empty string, so any failure, error status or JSON null body ends as
    /// false. The final comparison is exact and case-sensitive, unlike the ToUpper checks above:
    /// only "S" gives true.
    /// </summary>
    public async Task<bool> GetEnvioPINFirmaViaEmail(string BBDD, int Empresa)
    {
        string result = "";

        try
        {
            var url = $"api/datos/GetEnvioPINFirmaViaEmail?BBDD={BBDD}&Empresa={Empresa}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
        }
        catch (Exception)
        {
        }

        return result == "S";
    }

    /// <summary>
    /// Usuario and Clave are escaped, with null sent as an empty value; the other values are
    /// numbers or interpolated as given. The POST carries no body, and the backend's JSON string is
    /// returned on success.
    /// </summary>
    public async Task<string> NuevoCertificado(string BBDD, int Empresa, int Trabajador, string Usuario, string Clave)
    {
        try
        {
            var url = $"api/IRPF/PostNuevoCertificado?BBDD={BBDD}&Empresa={Empresa}&Trabajador={Trabajador}&Usuario={Uri.EscapeDataString(Usuario ?? "")}&Clave={Uri.EscapeDataString(Clave ?? "")}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, null);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al enviar el código de firma.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// True only when the reply decodes to exactly "S", case-sensitive. Every other reply, error
    /// status or exception gives false.
    /// </summary>
    public async Task<bool> GetTienePFX(string BBDD, int Empresa, int Trabajador)
    {
        try
        {
            var url = $"api/datos/GetTienePFX?BBDD={BBDD}&Empresa={Empresa}&Trabajador={Trabajador}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                if (JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync()) == "S")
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
    /// Returns the deserialized Candidato on success, null for a JSON null body, or a Candidato
    /// built from a "KO-" message on an error status or an exception.
    /// </summary>
    public async Task<Candidato> GetDatosGenerales(string BBDD, int Empresa, int Codigo)
    {
        try
        {
            var url = $"api/Datos/GetDatosGenerales?BBDD={BBDD}&Empresa={Empresa}&Codigo={Codigo}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Candidato>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return new Candidato("KO-Ha ocurrido un problema inesperado intentando obtener los datos generales.");
            }
        }
        catch (Exception eError)
        {
            return new Candidato("KO-" + eError.Message);
        }
    }

    /// <summary>
    /// The Candidato is sent as the JSON body. PropagarNumSS is the bool's ToString, so the backend
    /// receives "True" or "False".
    /// </summary>
    public async Task<string> UpdateDatosGenerales(string BBDD, Candidato Candidato, bool bPropagaNumSS)
    {
        try
        {
            var resultado = new StringContent(JsonConvert.SerializeObject(Candidato), Encoding.UTF8, "application/json");

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            // The candi parameter is produced by string concatenation, which calls
            // Candidato.ToString, so its value depends on how that type formats itself.
            var response = await client.PostAsync(@"api/Datos/PostActualizarDatosGenerales?BBDD=" + BBDD + "&candi=" + Candidato + "&PropagarNumSS=" 
                + bPropagaNumSS.ToString(), resultado);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al actualizar los datos generales.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// soloNifNie defaults to false and is concatenated as "True" or "False". Errors follow the
    /// one-"KO-"-item list convention.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetTipoIdenti(string BBDD, bool soloNifNie = false)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetTipoIdenti?BBDD=" + BBDD + "&soloNifNie=" + soloNifNie);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener los tipos de identificador."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// Catalog lookup by database only, with the one-"KO-"-item error rule.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetPaises(string BBDD)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetPaises?BBDD=" + BBDD);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener los países."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// Same catalog pattern against the GetNivelesFormativos route.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetNivelesFormativos(string BBDD)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetNivelesFormativos?BBDD=" + BBDD);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener los niveles formativos."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// The postal code goes into the query unchanged, so the municipalities returned depend on it.
    /// Errors give a single "KO-" item.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetMunicipios(string BBDD, string CodigoPostal)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetMunicipios?BBDD=" + BBDD + "&CodigoPostal=" + CodigoPostal);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener los municipios."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// Same catalog pattern against the GetProvincias route.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetProvincias(string BBDD)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetProvincias?BBDD=" + BBDD);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener las provincias."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// Empresa is a short here, unlike the int used elsewhere; concatenation sends it as its
    /// decimal text.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetCentros(string BBDD, short Empresa)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetCentros?BBDD=" + BBDD + "&Empresa=" + Empresa);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener las sucursales."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// TipoIdentificador defaults to -1 and is always sent, so the backend receives
    /// "TipoIdentificador=-1" when the caller omits it. The backend's verdict string is returned as
    /// is on success.
    /// </summary>
    public async Task<string> CompruebaNIFDuplicado(string BBDD, int Empresa, long Candidato, string NIF, int TipoIdentificador = -1)
    {
        try
        {
            var url = $"api/datos/CompruebaNIFDuplicado?BBDD={BBDD}&Empresa={Empresa}&Candidato={Candidato}&NIF={NIF}&TipoIdentificador={TipoIdentificador}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al comprobar el NIF duplicado.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Same pattern as CompruebaNIFDuplicado for the Social Security number, but without an
    /// identifier-type parameter.
    /// </summary>
    public async Task<string> CompruebaNumSSDuplicado(string BBDD, int Empresa, long Candidato, string NumSS)
    {
        try
        {
            var url = $"api/datos/CompruebaNumSSDuplicado?BBDD={BBDD}&Empresa={Empresa}&Candidato={Candidato}&NumSS={NumSS}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al comprobar el Numéro SS duplicado.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Same catalog pattern against the GetSiglas route.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetSiglas(string BBDD)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetSiglas?BBDD=" + BBDD);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener las siglas."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

    /// <summary>
    /// Returns the deserialized CurriculumPDF, null for a JSON null body, or a CurriculumPDF built
    /// from a "KO-" message on an error status or an exception.
    /// </summary>
    public async Task<CurriculumPDF> GetCV(string BBDD, int Empresa, long Candidato)
    {
        try
        {
            var url = $"api/datos/GetCV?BBDD={BBDD}&Empresa={Empresa}&Candidato={Candidato}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<CurriculumPDF>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return new CurriculumPDF("KO-Ha ocurrido un problema inesperado al obtener el currículum.");
            }
        }
        catch (Exception eError)
        {
            return new CurriculumPDF("KO-" + eError.Message);
        }
    }

    /// <summary>
    /// The CurriculumPDF travels as the JSON body. The database, company, candidate and Usuario go
    /// in the query, with Usuario interpolated as given.
    /// </summary>
    public async Task<string> UpdateCV(string BBDD, int Empresa, long Candidato, CurriculumPDF Curriculum, string Usuario)
    {
        try
        {
            var resultado = new StringContent(JsonConvert.SerializeObject(Curriculum), Encoding.UTF8, "application/json");

            var url = $"api/datos/PostActualizarCV?BBDD={BBDD}&Empresa={Empresa}&Candidato={Candidato}&Usuario={Usuario}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var result = await client.PostAsync(url, resultado);

            if (result.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await result.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al actualizar el currículum.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Uses POST despite its name because the CV is sent in the body. JsonConvert serializes the
    /// string into a quoted JSON string literal, not raw text. NombreFichero is passed in the query
    /// as given.
    /// </summary>
    public async Task<string> GetTextoCV(string BBDD, int Empresa, string NombreFichero, string CV)
    {
        try
        {
            HttpResponseMessage result;
            var resultado = new StringContent(JsonConvert.SerializeObject(CV), Encoding.UTF8, "application/json");

            var url = $"api/datos/GetTextoCV?BBDD={BBDD}&NombreFichero={NombreFichero}&Empresa={Empresa}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            result = await client.PostAsync(url, resultado);

            if (result.IsSuccessStatusCode)
                return JsonConvert.DeserializeObject<string>(await result.Content.ReadAsStringAsync());
            else
                return "KO-Ha ocurrido un problema inesperado al obtener el texto del currículum.";
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Calls the GetClasificaciones route for one record chosen by a long Codigo. On an error
    /// status or an exception, it returns a Clasificacion built from a "KO-" message.
    /// </summary>
    public async Task<Clasificacion> GetClasificacion(string BBDD, int Empresa, long Codigo)
    {
        try
        {
            var url = $"api/Datos/GetClasificaciones?BBDD={BBDD}&Empresa={Empresa}&Codigo={Codigo}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Clasificacion>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return new Clasificacion("KO-Ha ocurrido un problema inesperado intentando obtener la clasificación.");
            }
        }
        catch (Exception eError)
        {
            return new Clasificacion("KO-" + eError.Message);
        }
    }

    /// <summary>
    /// Posts the serialized Clasificacion with only BBDD in the query, returning the backend's
    /// string or a "KO-" message.
    /// </summary>
    public async Task<string> UpdateClasificacion(string BBDD, Clasificacion clasificacion)
    {
        try
        {
            var json = new StringContent(JsonConvert.SerializeObject(clasificacion), Encoding.UTF8, "application/json");

            var url = $"api/Datos/PostClasificacion?BBDD={BBDD}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.PostAsync(url, json);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return "KO-Ha ocurrido un problema inesperado al actualizar los relativos a la clasificación.";
            }
        }
        catch (Exception eError)
        {
            return "KO-" + eError.Message;
        }
    }

    /// <summary>
    /// Same catalog pattern against the GetNivelesExperiencia route: the deserialized list on
    /// success, or a single "KO-" item on an error status or an exception.
    /// </summary>
    public async Task<ObservableCollection<ClaseGenerica>> GetNivelesExperiencia(string BBDD)
    {
        ObservableCollection<ClaseGenerica> result = new();

        try
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            var response = await client.GetAsync("api/Datos/GetNivelesExperiencia?BBDD=" + BBDD);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<ObservableCollection<ClaseGenerica>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result.Add(new ClaseGenerica("KO-Ha ocurrido un problema inesperado intentando obtener los niveles de experiencia."));
            }
        }
        catch (Exception eError)
        {
            result.Clear();
            result.Add(new ClaseGenerica("KO-" + eError.Message));
        }

        return result;
    }

}
