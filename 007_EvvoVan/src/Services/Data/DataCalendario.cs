/*
 * Reads calendar data for a worker from the backend API. Each method resets the bearer header from
 * the current settings token, sends a GET with its arguments in the query string and deserializes
 * the body. Each method reports failure in its own way: GetDiasCalendario and GetDiaCalendario
 * return an empty collection, GetNumAsignaCuadrante returns 0, and GetCalendario returns a
 * collection holding one KO- item.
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
 public class DataCalendario : IDataCalendario
 {
  private readonly SettingsService _settingsService;
  private HttpClient client;

  /// <summary>
  /// Each call sets the bearer token again, so a later user's calls carry that user's token.
  /// </summary>
  public DataCalendario()
  {
   _settingsService = (SettingsService)App.miMainPage.SettingsService;

   var oAppSettings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();

   client = new HttpClient
   {
    BaseAddress = new Uri(oAppSettings.APIBackendUrl + "/")
   };
   client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
  }
  /// <summary>
  /// GetStringAsync throws on a non-success status, so HTTP errors and unreadable bodies all end in
  /// the catch, which returns the empty collection created above. The body is double-encoded JSON,
  /// unwrapped first to its inner text and then to the list.
  /// </summary>
  public async Task<ObservableCollection<Calendario>> GetDiasCalendario(int empresa, int trabajador, int mes, int anho)
  {
   ObservableCollection<Calendario> listDiasCalendario = new ObservableCollection<Calendario>();

   try
   {
    // BBDD is sent empty here, while the other calendar calls take it as an argument. Numbers are
    // appended with ToString, so empresa 3 and mes 7 give ...&empresa=3&...&mes=7.
    var uri = "api/calendario/getdias?APIUSU=API_USER_PLACEHOLDER&APIPWD=API_PASSWORD_PLACEHOLDER&BBDD=&empresa=" + empresa.ToString() + "&trabajador=" + trabajador.ToString() + "&mes=" + mes.ToString() + "&anho=" + anho.ToString();

    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
    string response = await client.GetStringAsync(uri);

    string sJson = Task.Run(() => JsonConvert.DeserializeObject<string>(response)).Result;

    listDiasCalendario = Task.Run(() => JsonConvert.DeserializeObject<ObservableCollection<Calendario>>(sJson)).Result;
   }
   catch (Exception) { }

   return listDiasCalendario;
  }

  public async Task<ObservableCollection<Calendario>> GetDiaCalendario(int BBDD, int empresa, int trabajador, int dia, int mes, int anho)
  {
   ObservableCollection<Calendario> listDiasCalendario = new ObservableCollection<Calendario>();

   try
   {
    var uri = $"api/calendario/GetDia?BBDD={BBDD}&Empresa={empresa}&Trabajador={trabajador}&Dia={dia}&Mes={mes}&Anho={anho}";

    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
    HttpResponseMessage responseMessage = await client.GetAsync(uri);

    if (responseMessage.IsSuccessStatusCode)
    {
     // A non-success status skips this step and returns the empty collection, while a body of JSON
     // null makes the result null.
     listDiasCalendario = JsonConvert.DeserializeObject<ObservableCollection<Calendario>>
     (
      await responseMessage.Content.ReadAsStringAsync()
     );
    }
   }
   catch (Exception) { }

   return listDiasCalendario;
  }

  public async Task<int> GetNumAsignaCuadrante(int BBDD, int empresa, int trabajador)
  {
   try
   {
    var uri = $"api/calendario/GetNumAsignaCuadrante?BBDD={BBDD}&Empresa={empresa}&Trabajador={trabajador}";

    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
    // ConfigureAwait(false) lets the continuation run off the captured context; only an int is
    // returned, so no UI state is touched afterwards.
    HttpResponseMessage responseMessage = await client.GetAsync(uri).ConfigureAwait(false);

    if (responseMessage.IsSuccessStatusCode)
    {
     // The body is a bare JSON number, so 4 becomes 4. Callers get 0 both for a real zero and for
     // any failure.
     return JsonConvert.DeserializeObject<int>(
      await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false)
     );
    }
   }
   catch (Exception) { }

   return 0;
  }

  public async Task<ObservableCollection<Calendario>> GetCalendario(string BBDD, int Empresa, int Trabajador, string FechaDesde, string FechaHasta, CancellationTokenSource tokenSource)
  {
   ObservableCollection<Calendario> result = new();

   try
   {
    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.TokenAcceso);
    // Only this request observes the cancellation token. Cancelling makes GetAsync throw, and the
    // catch turns that into a KO- item carrying the exception message.
    var responseMessage = await client.GetAsync($"api/calendario/GetCalendario?BBDD={BBDD}&Empresa={Empresa}&Trabajador={Trabajador}&FechaDesde={FechaDesde}&FechaHasta={FechaHasta}", tokenSource.Token);

    if (responseMessage.IsSuccessStatusCode)
    {
     result = JsonConvert.DeserializeObject<ObservableCollection<Calendario>>
     (
      await responseMessage.Content.ReadAsStringAsync()
     );
    }
    else
     result.Add(new("KO-Ha ocurrido un problema inesperado intentando cargar el calendario laboral."));
   }
   catch (Exception e)
   {
    // result is replaced only after a successful deserialization, so here it is still the empty
    // collection and the error item becomes its only element.
    result.Add(new("KO-" + e.Message));
   }

   return result;
  }

 }
}
