/*
 * Fetches the list of company databases from the backend through an HttpClient built in the
 * constructor. The bearer token is read only once, at construction, so GetBBDDAsync sends whatever
 * token was stored then.
 */
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;

namespace EvvoVan.Services.Data
{
    class DataBBDDEmpresa:IDataBBDDEmpresa
    {
        private readonly HttpClient client;
        ObservableCollection<BBDDEmpresa> ListBBDD;

        private readonly ISettingsService _settingsService;
        private readonly string sParticularidades;

        private readonly Login? login;

        public DataBBDDEmpresa()
        {
            _settingsService = (SettingsService)App.miMainPage.SettingsService;
            var oAppSettings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();

            client = new HttpClient
            {
                BaseAddress = new Uri(oAppSettings.APIBackendUrl + "/")
            };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
        }

        public async Task<ObservableCollection<BBDDEmpresa>> GetBBDDAsync()
        {
            try
            {
                var uri = "api/bbddempresa/GetBBDDEmpresa";

                string response = await client.GetStringAsync(uri);

                // The body is a JSON string whose text is itself JSON, so it is decoded twice:
                // first to the inner text, then to the collection.
                string sJson = Task.Run(() => JsonConvert.DeserializeObject<string>(response)).Result;
                ListBBDD = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<BBDDEmpresa>>(sJson)).Result;
            }
            catch (Exception) { }

            // On any failure ListBBDD is left as it was, so the caller gets null if no call has
            // succeeded yet, or otherwise the previous list.
            return ListBBDD;

        }
    }
}
