/*
 * Reads and updates video records through the backend API whose URL comes from configuration. The
 * constructor builds one HttpClient with that base address, taking BBDD and the access token from
 * the main page's settings service; each call reapplies the token and sends BBDD in its query.
 * GetVideos returns a deserialized list, and UpdateEstadoVideo returns the server's string or a
 * text starting with "KO-".
 */
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Net.Http.Json;
using EvvoVan.Models;
using System.Web;
using System.Net.Http.Headers;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using EvvoVan.Services.Data;

namespace EvvoVan.Services.Data;

internal class DataVideos : IDataVideos
{
    private SettingsService? _settingsService;
    private HttpClient? client;

    /// <summary>
    /// Any exception here is caught and ignored, so client or _settingsService can stay null.
    /// </summary>
    public DataVideos()
    {
        try
        {
            client = new HttpClient();
            _settingsService = (App.miMainPage.SettingsService as SettingsService)!;

            var appSettings = MauiProgram.Services.GetService<IConfiguration>()!.GetRequiredSection("Settings").Get<Models.AppSettings>();

            // The trailing slash lets relative paths such as api/Videos/GetVideos append to the
            // base path instead of replacing its last segment.
            client.BaseAddress = new Uri(appSettings!.APIBackendUrl + "/");
            // Each call sets the token again, so a later user's calls carry that user's token.
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
        }
        catch (Exception ex)
        {
        }
    }

    public async Task<ObservableCollection<Video>> GetVideos(int empresa, int trabajador, string estado)
    {
        ObservableCollection<Video> collectionVideos = new ObservableCollection<Video>();
        // Read before the try, so it is not covered by the catch below.
        int BBDD = _settingsService!.BBDD;

        try
        {

            client!.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            string json = await client!.GetStringAsync($"api/Videos/GetVideos?BBDD={BBDD}&empresa={empresa}&trabajador={trabajador}&estado={estado}");
            // Any exception leaves the empty collection made above; a JSON null yields a null
            // result.
            collectionVideos = await Task.Run(() => { return JsonConvert.DeserializeObject<ObservableCollection<Video>>(json); });

        }
        catch (Exception ex)
        {
        
        }

        return collectionVideos!;

    }

    public async Task<string> UpdateEstadoVideo(int id, int trabajador, string usuario, string fecha, string IP)
    {
        HttpResponseMessage response;
        int BBDD = _settingsService!.BBDD;
        try
        {

            client!.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
            // No body is sent; every input travels in the query string.
            response = await client!.PostAsync($"api/videos/PostActualizarVideo?BBDD={BBDD}&id={id}&trabajador={trabajador}&usuario={usuario}&fecha={fecha}&IP={IP}", null);

            if (response != null && response.IsSuccessStatusCode)
            {
                // The success body must be a JSON string; a parse error reaches the catch and
                // comes back as "KO-" plus its message.
                return await Task.Run(async () => { return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync()); });
            }
            return "KO-Ha ocurrido un problema inesperado al actualizar el vídeo.";

        }
        catch (Exception e)
        {
            return "KO-" + e.Message;
        }

    }

}
