using EvvoVan.Helpers;
using EvvoVan.Models.CustomModels;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;

namespace EvvoVan.ViewModels.Notificaciones;
public partial class NotificacionesViewModel : Base.ViewModelBase, IQueryAttributable
{
    private IDataSMS _dataSMS;

    [ObservableProperty] public bool noHayDatos;
    [ObservableProperty] public bool isRefreshing;
    [ObservableProperty] public string estadoNotificaciones = "--";
    [ObservableProperty] public bool estaPendiente;
    [ObservableProperty] public Models.CustomModels.SMS selectedChat;
    [ObservableProperty] public string tipo;
    [ObservableProperty] public DateTime fechaDesde;
    [ObservableProperty] public DateTime fechaHasta;
    [ObservableProperty] public string textoNoData;
    [ObservableProperty] public ObservableCollection<string> ambitosDataCollection = [];
    public CancellationTokenSource TokenSource;
    Models.CustomModels.SMS chatNotificacion;

    [ObservableProperty] public ObservableCollection<Models.CustomModels.SMS> sMSCollection;
    public NotificacionesViewModel()
    {
        try
        {
            _dataSMS = new DataSMS();
            NoHayDatos = false;
            AmbitosDataCollection.Add("Todas");
            AmbitosDataCollection.Add("Pendientes");

            Tipo = AmbitosDataCollection[0];

            FechaDesde = DateTime.Now.AddMonths(-6);
            FechaHasta = DateTime.Now.AddDays(1);
            TextoNoData = "No tienes notificaciones pendientes";

            SMSCollection = [];
        }
        catch (Exception ex)
        {
#if DEBUG
            Console.WriteLine(ex.Message);
#endif
        }
    }

    public async void CargaDatos()
    {
        string sTipo = "T";
        bool bHayNotificacionesPendientes = false;
        try
        {
            IsBusy = true;
            IsRefreshing = false;
            NoHayDatos = false;
            TokenSource = new CancellationTokenSource();
            if (Tipo != AmbitosDataCollection[1]) 
            { 
                TextoNoData = "Sin datos para mostrar"; 
            }
            else 
            { 
                TextoNoData = "No tienes notificaciones pendientes";
                sTipo = "E";
            }
            SMSCollection = null;
            EstadoNotificaciones = App.miMainPage.SettingsService.RecibeNotificaciones ? "¡Notificaciones activadas!" : "¡Notificaciones desactivadas!";
            SMSCollection = await _dataSMS.GetMisChats(sTipo, FechaDesde.ToString("dd/MM/yyyy"), FechaHasta.ToString("dd/MM/yyyy"), TokenSource);
            if (SMSCollection.Count <= 0)
            {
                NoHayDatos = true;
                if (Tipo == AmbitosDataCollection[1])
                { 
                    App.miMainPage.SettingsService.HayNotificacionesPendientes = false;
                    App.miMainPage.MainPageViewModel.HayNotificacionesPendientes = false;
                }
            }
            else
            {
                if (Tipo == AmbitosDataCollection[0])
                {
                    foreach (var sms in SMSCollection)
                    {
                        if (sms.Emisor == "EMPRESA" && sms.Estado != "L")
                        {
                            bHayNotificacionesPendientes = true;
                            break;
                        }
                    }
                    App.miMainPage.SettingsService.HayNotificacionesPendientes = bHayNotificacionesPendientes;
                    App.miMainPage.MainPageViewModel.HayNotificacionesPendientes = bHayNotificacionesPendientes;
                }                
            }
            if (chatNotificacion != null)
            {
                var chat = SMSCollection.FirstOrDefault(h => h.Empresa == chatNotificacion.Empresa && h.CodigoConversacion == chatNotificacion.CodigoConversacion);
                if (chat != null)
                {                    
                    AbrirChatPorEmpresa(chat);
                }
            }
        }
        catch (Exception ex)
        {
#if DEBUG
            Console.WriteLine(ex.Message);
#endif
            if (SMSCollection == null)
            {
                SMSCollection = [];
                NoHayDatos = true;
            }
        }
        finally
        {
            IsBusy = false;
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    public async void Leidas()
    {
        try
        {
            IsBusy = true;
            foreach (var sms in SMSCollection)
            {
                if (sms.Emisor == "EMPRESA" && sms.Estado != "L")
                {
                    sms.Estado = "L";
                    await _dataSMS.UpdateEstadoSMS(sms);
                }
            }
            CargaDatos();
        }
        catch (Exception ex)
        {
#if DEBUG
            Console.WriteLine(ex.Message);
#endif
            CargaDatos();
        }
    }

    [RelayCommand]
    public async Task AbrirChatPorEmpresa(Models.CustomModels.SMS chat)
    {

        var parameters = new Dictionary<string, object>();
        if (IsBusy && chatNotificacion == null)
            return;
        try
        {            
            if (chat != null)
            {
                IsBusy = true;

                parameters.Add("CHAT", chat);
                parameters.Add("MENSAJESCHAT", SMSCollection);
                App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageChatNotificaciones.PageRoute, parameters, true, false);                
                chatNotificacion = null;
            }            
        }
        catch (Exception ex)
        {
#if DEBUG
            Console.WriteLine(ex.Message);
#endif
        }
        finally
        {
            IsBusy = false;
        }
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {        
        try
        {
            if (query != null && query["NOTIFICACION"] != null)
            {
               
                // Only FuncionesGlobales.Redirect passes true, having found the app opened from a
                // notification; the main page clears that flag once its load ends, which may come
                // before this page is built, so it is not read again here.
                if (bool.Parse(query["NOTIFICACION"].ToString()))
                {
                    chatNotificacion = new Models.CustomModels.SMS
                    {
                        BBDD = App.miMainPage.SettingsService.BaseDatosNotificacion,
                        Empresa = int.Parse(App.miMainPage.SettingsService.EmpresaNotificacion),
                        Codigo = int.Parse(App.miMainPage.SettingsService.CandidatoNotificacion)
                    };
                    if (!string.IsNullOrEmpty(App.miMainPage.SettingsService.CodigoConversacionNotificacion))
                        chatNotificacion.CodigoConversacion = int.Parse(App.miMainPage.SettingsService.CodigoConversacionNotificacion);
                    else if (!string.IsNullOrEmpty(App.miMainPage.SettingsService.CodigoMultipleNotificacion))
                        chatNotificacion.CodigoMultiple = int.Parse(App.miMainPage.SettingsService.CodigoMultipleNotificacion);                        
                }
                query.Clear();
            }            
            App.miMainPage.SettingsService.AbrirPorNotificacion = false;
        }
        catch (Exception ex)
        {
#if DEBUG
            Console.WriteLine(ex.Message);
#endif
        }
    }
}
