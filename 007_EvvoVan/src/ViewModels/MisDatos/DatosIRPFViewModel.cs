using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using System.Collections.ObjectModel;

namespace EvvoVan.ViewModels.MisDatos;

/// <summary>
/// The worker's data for the IRPF withholding (Modelo 145): loaded read-only, "Modificar" enables
/// the form, descendants and ascendants are edited on their own pages (through
/// SettingsService.Descendientes/Ascendientes), and "Firmar y enviar" asks for a signing PIN and
/// opens FirmaIRPF with the data.
/// </summary>
public partial class DatosIRPFViewModel : ViewModelBase
{
    private IDataMisDatos _dataMisDatos;
    private IDataRedirect _dataRedirect;

    /// <summary>
    /// Row height of the descendant and ascendant lists, used by ActualizaAltura.
    /// </summary>
    private const int iAlturaFila = 60;

    [ObservableProperty]
    public DatosIRPF datosIRPF;

    [ObservableProperty]
    public ObservableCollection<Descendiente> descendienteCollection = new();

    [ObservableProperty]
    public ObservableCollection<Ascendiente> ascendienteCollection = new();

    [ObservableProperty]
    public double alturaDescendientes;

    [ObservableProperty]
    public double alturaAscendientes;

    [ObservableProperty]
    public bool estaHabilitado;

    [ObservableProperty]
    public bool movilidadHabilitado;

    /// <summary>
    /// "N" outside the income tax campaign; the page then shows the read-only notice instead of
    /// the edit controls when the data is read-only.
    /// </summary>
    [ObservableProperty]
    public string enCampañaRenta = "";

    [ObservableProperty]
    public string mensajeAccion = "Un segundo...";

    public DatosIRPFViewModel(IDataMisDatos dataMisDatos, IDataRedirect dataRedirect)
    {
        _dataMisDatos = dataMisDatos;
        _dataRedirect = dataRedirect;
    }

    public async Task CargaDatos()
    {
        if (IsBusy)
            return;

        try
        {
            MensajeAccion = "Obteniendo tus datos para IRPF...";
            IsBusy = true;

            DatosIRPF datos = await _dataMisDatos.GetDatosIRPF(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);
            if (datos == null || (datos.Mensaje != null && datos.Mensaje.StartsWith("KO")))
            {
                string sMotivo = datos?.Mensaje != null && datos.Mensaje.Contains('-') ? datos.Mensaje.Substring(datos.Mensaje.IndexOf('-') + 1) : "";
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los datos para IRPF: " + sMotivo, "Ok");
                });
                return;
            }

            DatosIRPF = datos;
            DescendienteCollection = new ObservableCollection<Descendiente>(datos.Descencientes ?? new List<Descendiente>());
            AscendienteCollection = new ObservableCollection<Ascendiente>(datos.Ascencientes ?? new List<Ascendiente>());
            // The settings hold the lists the descendant and ascendant pages edit and the page
            // takes back on return, so they start as loaded.
            App.miMainPage.SettingsService.Descendientes = DescendienteCollection.ToList();
            App.miMainPage.SettingsService.Ascendientes = AscendienteCollection.ToList();
            MovilidadHabilitado = datos.Discapacidad33;
            EstaHabilitado = false;
            ActualizaAltura();
        }
        catch (Exception)
        {
        }
        finally
        {
            IsBusy = false;
            MensajeAccion = "Un segundo...";
        }
    }

    /// <summary>
    /// Sizes both lists to their number of rows.
    /// </summary>
    public void ActualizaAltura()
    {
        AlturaDescendientes = DescendienteCollection.Count * iAlturaFila;
        AlturaAscendientes = AscendienteCollection.Count * iAlturaFila;
    }

    /// <summary>
    /// Without any disability the certificate no longer applies, so it is not sent.
    /// </summary>
    public void ActualizaCertiDisca(bool bDiscapacidad33, bool bDiscapacidad65)
    {
        if (DatosIRPF != null && !bDiscapacidad33 && !bDiscapacidad65)
            DatosIRPF.CertificadoDiscapacidad = null;
    }

    /// <summary>
    /// Takes the lists back from the settings, where the descendant and ascendant pages leave them.
    /// </summary>
    public void ActualizarAscendientesDescendientes()
    {
        DescendienteCollection = new ObservableCollection<Descendiente>(App.miMainPage.SettingsService.Descendientes ?? new List<Descendiente>());
        AscendienteCollection = new ObservableCollection<Ascendiente>(App.miMainPage.SettingsService.Ascendientes ?? new List<Ascendiente>());
        ActualizaAltura();
    }

    /// <summary>
    /// Advanced signing needs the worker's certificate: without one, the certificate page opens
    /// first. True when it had to be opened.
    /// </summary>
    public async Task<bool> NuevoCertificado()
    {
        try
        {
            var settings = App.miMainPage.SettingsService;
            if (!await _dataMisDatos.GetTrabajadorConFirmaDigitalAvanzada(settings.BBDD.ToString(), settings.Empresa, settings.CodigoCandidato))
                return false;
            if (await _dataMisDatos.GetTienePFX(settings.BBDD.ToString(), settings.Empresa, settings.Trabajador))
                return false;

            IDictionary<string, object> routeParameters = new Dictionary<string, object> { { "OBLIGATORIO", "SEMI" } };
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageNuevoCertificado.PageRoute, routeParameters, true, false);
            });
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Sends the signing PIN for the Modelo 145 and opens the signing page with the data.
    /// </summary>
    [RelayCommand]
    private async Task Firmar()
    {
        if (IsBusy || DatosIRPF == null)
            return;

        try
        {
            MensajeAccion = "Enviando el código de firma...";
            IsBusy = true;

            DatosIRPF.Descencientes = DescendienteCollection.ToList();
            DatosIRPF.Ascencientes = AscendienteCollection.ToList();

            var settings = App.miMainPage.SettingsService;
            string sResult = await _dataRedirect.GenerarEnviarPIN(settings.BBDD.ToString(), settings.Empresa, settings.CodigoCandidato, settings.Trabajador,
                "N4MI", settings.Usuario, await App.miMainPage.fg.GetIP());
            if (sResult == null || sResult.StartsWith("KO"))
            {
                IsBusy = false;
                await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido enviar el código de firma: " + (sResult ?? "").Substring((sResult ?? "").IndexOf('-') + 1), "Ok");
                return;
            }

            IDictionary<string, object> routeParameters = new Dictionary<string, object> { { "DATOS", DatosIRPF } };
            IsBusy = false;
            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageFirmaIRPF.PageRoute, routeParameters, true, false);
        }
        catch (Exception)
        {
        }
        finally
        {
            IsBusy = false;
            MensajeAccion = "Un segundo...";
        }
    }
}
