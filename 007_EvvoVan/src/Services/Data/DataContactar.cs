/*
 * Backs a contact feature: it loads contact reasons and social-network entries for a database and
 * posts a filled Contacto to the backend. Errors come back in-band with a KO- prefix, either as a
 * single-item list from the two GET methods or as the returned string from PostContactar. The
 * constructor swallows any exception. An instance built only in part, without its base address or
 * settings service, therefore makes each later call fail inside its own try and report a KO-
 * result.
 */
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Text;

namespace EvvoVan.Services.Data
{
    public class DataContactar : IDataContactar
    {
        private readonly SettingsService _settingsService;
        private HttpClient client;
        private readonly string sParticularidades;

        public DataContactar()
        {
            try
            {
                client = new();
                _settingsService = (SettingsService)App.miMainPage.SettingsService;
                var oAppSettings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();

                sParticularidades = oAppSettings.Particularidades;

                client.BaseAddress = new(oAppSettings.APIBackendUrl + "/");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            }
            catch (Exception) { }
        }

        public async Task<ObservableCollection<Motivo>> GetMotivos(string BBDD)
        {
            ObservableCollection<Motivo> result = new();

            try
            {
                // The header is set from the current settings token before every request, so a
                // token renewed since construction is the one sent.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var responseMessage = await client.GetAsync($"api/Contactar/GetMotivosContacto?BBDD={BBDD}");
                if (responseMessage.IsSuccessStatusCode)
                    result = JsonConvert.DeserializeObject<ObservableCollection<Motivo>>
                    (
                        await responseMessage.Content.ReadAsStringAsync()
                    );
                else
                    result.Add(new("KO-Ha ocurrido un problema inesperado intentando obtener los motivos."));
            }
            catch (Exception e)
            {
                // Clearing leaves the error item as the only element, whatever result held when
                // the exception occurred.
                result.Clear();
                result.Add(new("KO-" + e.Message));
            }

            return result;
        }

        public async Task<string> PostContactar(string BBDD, Contacto contactar)
        {
            string sRespuesta;

            try
            {
                // The whole Contacto is sent as a UTF-8 JSON body, and its Empresa is also
                // repeated in the query string.
                var contentJson = new StringContent(JsonConvert.SerializeObject(contactar), Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                var responseMessage = await client.PostAsync($"api/contactar/PostContactar?BBDD={BBDD}&Empresa={contactar.Empresa}", contentJson);
                if (responseMessage.IsSuccessStatusCode)
                {
                    // The body is a JSON string literal, so a body of "texto" yields texto without
                    // the quotes. A non-success status yields the fixed KO- message instead.
                    sRespuesta = JsonConvert.DeserializeObject<string>(await responseMessage.Content.ReadAsStringAsync());
                }
                else
                    sRespuesta = "KO-Ha ocurrido un problema inesperado intentando contactar.";
            }
            catch (Exception ex)
            {
                sRespuesta = "KO-" + ex.Message;
            }

            return sRespuesta;
        }

        public async Task<List<ClaseGenerica>> GetRRSS(string BBDD, int Empresa)
        {
            List<ClaseGenerica> result = new();

            try
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
                // Same pattern as GetMotivos: the deserialized list on success, otherwise a single
                // KO- item built through ClaseGenerica's string constructor.
                var responseMessage = await client.GetAsync($"api/Contactar/GetRRSS?BBDD={BBDD}&Empresa={Empresa}");

                if (responseMessage.IsSuccessStatusCode)
                    result = JsonConvert.DeserializeObject<List<ClaseGenerica>>
                    (
                        await responseMessage.Content.ReadAsStringAsync()
                    );
                else
                    result.Add(new("KO-Ha ocurrido un problema inesperado intentando obtener las redes sociales."));
            }
            catch (Exception e)
            {
                result.Clear();
                result.Add(new("KO-" + e.Message));
            }

            return result;
        }
    }
}
