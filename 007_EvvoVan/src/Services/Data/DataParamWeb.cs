/*
 * Reads one named web parameter from the backend as a string, using an HttpClient configured once
 * from the app settings with the stored access token as Bearer authorization. It returns the
 * server's JSON string on success, or text beginning with "KO-" on an HTTP error or an exception.
 */
using System.Net.Http.Json;
using Microsoft.Extensions.Configuration;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using Newtonsoft.Json;

namespace EvvoVan.Services.Data
{
    public class DataParamWeb : IDataParamWeb
    {
        #region DataParamWeb
            private SettingsService _settingsService;
            private HttpClient client;

            /// <summary>
            /// A missing client or settings service after this constructor shows up as a "KO-"
            /// message from GetParamWeb, because the resulting exception is thrown inside that
            /// method's try.
            /// </summary>
            public DataParamWeb()
            {
                try
                {
                    client = new HttpClient();
                    _settingsService = (SettingsService)App.miMainPage.SettingsService;
                    AppSettings appSettings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();

                    client.BaseAddress = new Uri(appSettings.APIBackendUrl + "/");
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                }
                catch (Exception )
                {
                    //Controlaremos la excepción en el método que llame a esta clase.
                }
            }
            /// <summary>
            /// Empresa, Candidato and Trabajador default to -1 and, unlike the offer queries, are
            /// always sent. A call with only BBDD and Parametro therefore passes all three as -1.
            /// </summary>
            public async Task<string> GetParamWeb(string BBDD, string Parametro, int Empresa = -1, int Candidato = -1, int Trabajador = -1)
            {

                try
                {
                    // Refreshed from settings before each request, so a renewed token replaces the
                    // one set in the constructor.
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                    using HttpResponseMessage httpResponse = await client.GetAsync($"GetParamWeb?BBDD={BBDD}" +
                                                        $"&Parametro={ Parametro }" +
                                                        $"&Empresa={ Empresa }" +
                                                        $"&Candidato={ Candidato }" +
                                                        $"&Trabajador={Trabajador}");
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        string json = await httpResponse.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<string>(json);
                    }
                    else
                    {
                        //No se ha podido obtener el valor del parámetro correctamente.
                        return "KO-" + $"Ha ocurrido un problema inesperado intentando obtener el valor del parámetro " + Parametro;
                    }

                }
                catch (Exception e)
                {
                    return "KO-" + e.Message;
                }
            }
        #endregion
    }
}
