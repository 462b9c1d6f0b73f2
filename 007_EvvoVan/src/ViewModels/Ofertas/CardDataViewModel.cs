using EvvoVan.Models;
using EvvoVan.Models.CustomModels;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using EvvoVan.Views.Ofertas;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EvvoVan.ViewModels.Ofertas;

public partial class CardDataViewModel : ViewModelBase
{
    #region Private and Protected Variables
    BindingList<FilterItem> _filtrosSeleccionadosCollection;

    private ILocSettings locationSettings;

    private IDataOfertas DataOfertas;

    private string sMiLocalidad = "Buscando...";

    private Microsoft.Maui.Controls.INavigation navigation;
    #endregion

    #region Constructor
    /// <summary>
    /// Resolves services and reads the client flags from the "Settings" section; an exception here
    /// is swallowed, leaving the flags at false and any later-failing member unset.
    /// </summary>
    public CardDataViewModel()
    {
        try
        {
            // Uses a new DataOfertas when DependencyService has no IDataOfertas registered, so the
            // view model always has a data source.
            DataOfertas = DependencyService.Get<IDataOfertas>() ?? new DataOfertas();

            locationSettings = MauiProgram.Services.GetService<ILocSettings>();

            OfertasCollection = new ObservableCollection<CardDataModel>();

            EsAlnevio = false;

            var settings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();
            // Particularidades selects client-specific behaviour; a null value leaves every client
            // flag false.
            EsTelsazo = settings.Particularidades != null && settings.Particularidades == "TELSAZO";

            // Both VELTAREN and VELTARENINTERNOS count as Veltaren.
            if (settings.Particularidades != null && ((settings.Particularidades == "VELTAREN") || (settings.Particularidades == "VELTARENINTERNOS")))
            {
                EsVeltaren = true;
            }
            else
            {
                EsVeltaren = false;
            }

            EsElneTec = (settings.Particularidades != null && (settings.Particularidades == "ELNETEC"));

            // Combined flag for bindings that apply to any of the three clients.
            EsVeltarenOTelsazoOElneTec = EsVeltaren || EsTelsazo || EsElneTec;
        }
        catch (Exception)
        {
        }
    }
    #endregion

    #region Commands
    /// <summary>
    /// Loads offers from the server for the selected period, then rebuilds the filter lists and
    /// applies the current filters. A call made while IsBusy is set returns at once.
    /// </summary>
    public async Task CargaDatos()
    {
        long codigoCandidato;
        int empresa;

        bool esTrabajador = false;

        if (IsBusy)
            return;

        IsBusy = true;

        try
        {
            var bLoggedIn = !string.IsNullOrWhiteSpace(App.miMainPage.SettingsService.TokenAcceso);

            esTrabajador = App.miMainPage.SettingsService.EsTrabajador;

            // -1 marks an anonymous user for both the candidate code and the company.
            codigoCandidato = bLoggedIn ? App.miMainPage.SettingsService.CodigoCandidato : -1;
            empresa = bLoggedIn ? App.miMainPage.SettingsService.Empresa : -1;

            // A new token source per load; AplicarUbicacionUsuario reads TokenSource, so a load
            // has to run before the location is used.
            TokenSource = new CancellationTokenSource();

            // Obtenemos del servidor las ofertas disponibles
            string sFechaSuperior = "";
            // With Hoy, Semana and Mes all false, both dates go to the server as empty strings.
            // When several are set, the last block that applies wins, so Mes overrides Semana and
            // Hoy.
            string sFechaInferior = "";

            if (Hoy)
            {
                sFechaSuperior = sFechaInferior = DateTime.Today.ToShortDateString();
            }

            if (Semana)
            {
                // Gives the Monday of the current week, with Sunday as the last day. Wednesday has
                // DayOfWeek 3, so it goes back 2 days; Sunday has DayOfWeek 0, so it goes back 6.
                if (DateTime.Today.DayOfWeek == DayOfWeek.Sunday)
                {
                    sFechaSuperior = DateTime.Today.AddDays(-6).ToShortDateString();
                }
                else
                {
                    sFechaSuperior = DateTime.Today.AddDays(-((int)DateTime.Today.DayOfWeek - 1)).ToShortDateString();
                }

                // The dates round-trip through short-date strings in the current culture, so the
                // parse relies on that same culture. Monday plus 6 days gives Sunday.
                sFechaInferior = Convert.ToDateTime(sFechaSuperior).AddDays(6).ToShortDateString();
            }

            if (Mes)
            {
                // The first day of the month.
                sFechaSuperior = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).ToShortDateString();
                // Adding one month and taking away one day gives the last day of the month, so a
                // 30-day month ends on day 30.
                sFechaInferior = Convert.ToDateTime(sFechaSuperior).AddMonths(1).AddDays(-1).ToShortDateString();
            }

            if (OfertasCollection != null)
            {
                OfertasCollection.Clear();
            }

            if (OfertasCollectionCopia != null)
            {
                OfertasCollectionCopia.Clear();
            }

            // Workers on ElneTec get no offer list and no filters; the page shows the empty
            // state.
            if (EsElneTec & esTrabajador)
            {
                MostrarFiltroOfertas = false;
                NoHayDatos = true;
            }
            else
            {
                MostrarFiltroOfertas = true;
                NoHayDatos = false;
            }

            if (MostrarFiltroOfertas)
            {
                // Cargamos las ofertas del web service
                if (MisOfertas)
                {
                    OfertasCollection = await DataOfertas.GetMisOfertas(App.miMainPage.SettingsService.BBDD.ToString(), codigoCandidato, empresa, sFechaSuperior, sFechaInferior, TokenSource);
                }
                else
                {
                    OfertasCollection = await DataOfertas.GetOfertas(App.miMainPage.SettingsService.BBDD.ToString(), codigoCandidato, empresa, sFechaSuperior, sFechaInferior, TokenSource);
                }

                // A non-empty Mensaje on the first item means the server answered with a message
                // and not with offers, so that case also counts as no data.
                if (OfertasCollection == null || OfertasCollection.Count == 0 || !string.IsNullOrWhiteSpace(OfertasCollection[0].Mensaje))
                {
                    NoHayDatos = true;
                    if (EsVeltaren)
                    {
                        ActionOfertasVeltaren();
                    }
                }
                else
                {
                    NoHayDatos = false;
                }

                // The copy points to the same collection instance. Filters always start again from
                // it, and a filtered result is a new collection, so the unfiltered set is kept.
                OfertasCollectionCopia = OfertasCollection;

                // Rellenamos los filtros
                CargaFiltros();

                // AplicarFiltros clears IsBusy in its finally block, and that is what ends the
                // busy state on this path.
                AplicarFiltros(false);
            }
            else
            {
                // Without a load, nothing else would clear IsBusy.
                IsBusy = false;
            }
        }
        catch (Exception ex)
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Signs the candidate up for SelectedOferta. It returns true after a successful sign-up, and
    /// also when an anonymous user is sent to the splash page to log in. It returns false on a
    /// server error or when busy.
    /// </summary>
    public async Task<bool> Inscribirse()
    {
        long codigoCandidato = -1;
        bool bResp = false;

        if (IsBusy)
            return false;

        IsBusy = true;

        try
        {
            codigoCandidato = !string.IsNullOrWhiteSpace(App.miMainPage.SettingsService.TokenAcceso) ? App.miMainPage.SettingsService.CodigoCandidato : -1;

            if (codigoCandidato == -1)
            {
                // Si no estamos logueados, mostramos la página de login
                bResp = true;
                await App.miMainPage.NavigationService.NavigateToAsync("///Views_Inicio_SplashPage", null, false, true);
            }
            else
            {
                // An offer the candidate is already signed up to makes no call and returns false.
                if (!SelectedOferta.EstaApuntado)
                {
                    var sResp = await DataOfertas.AddInscripcion(App.miMainPage.SettingsService.BBDD.ToString(), SelectedOferta.Empresa, SelectedOferta.Centro, SelectedOferta.Oferta, codigoCandidato);

                    // Any reply other than "OK" is read as "code-message". The text after the
                    // first '-' is shown to the user.
                    if (sResp == "OK")
                    {
                        SelectedOferta.EstaApuntado = true;

                        // Ponemos como inscrita la oferta
                        var oferta = OfertasCollection.First(x => x.Id == SelectedOferta.Id);
                        oferta.EstaApuntado = true;

                        OnPropertyChanged(nameof(OfertasCollection));

                        bResp = true;
                    }
                    else
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", sResp.Split('-')[1], "Ok");

                        return false;
                    }
                }
            }
        }
        catch (Exception ex)
        {
        }
        finally
        {
            IsBusy = false;
        }

        return bResp;
    }

    /// <summary>
    /// Withdraws the candidate from SelectedOferta. An anonymous user sends -1 as the candidate
    /// code.
    /// </summary>
    public async Task<bool> Desinscribirse()
    {
        long codigoCandidato = -1;
        bool bResp = false;

        if (IsBusy)
            return false;

        IsBusy = true;

        try
        {
            codigoCandidato = !string.IsNullOrWhiteSpace(App.miMainPage.SettingsService.TokenAcceso) ? App.miMainPage.SettingsService.CodigoCandidato : -1;

            if (SelectedOferta.EstaApuntado)
            {
                var sResp = await DataOfertas.DeleteInscripcion(App.miMainPage.SettingsService.BBDD.ToString(), SelectedOferta.Empresa, SelectedOferta.Centro, SelectedOferta.Oferta, codigoCandidato);

                if (sResp == "OK")
                {
                    // Removes the offer from the displayed list only. When no filter is active,
                    // this list is the same instance as the copy.
                    OfertasCollection.Remove(SelectedOferta);

                    OnPropertyChanged(nameof(OfertasCollection));

                    bResp = true;
                }
                else
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", sResp.Split('-')[1], "Ok");

                    return false;
                }
            }
        }
        catch (Exception ex)
        {
        }
        finally
        {
            IsBusy = false;
        }

        return bResp;
    }
    #endregion

    #region Metodos
    /// <summary>
    /// Builds the post, province and town lists from the loaded offers. Each list keeps distinct
    /// values in first-seen order, and the previous selections are restored.
    /// </summary>
    private void CargaFiltros()
    {
        var colPuesto = new List<ClaseGenerica>();
        var colProvincia = new List<ClaseGenerica>();
        var colUbicacion = new List<ClaseGenerica>();

        try
        {
            if (PuestoCollection != null)
            {
                PuestoCollection.Clear();
            }

            if (ProvinciaCollection != null)
            {
                ProvinciaCollection.Clear();
            }

            if (UbicacionCollection != null)
            {
                UbicacionCollection.Clear();
            }

            // Carga de filtros según las ofertas
            if (OfertasCollectionCopia != null)
            {
                // Exists is a linear search, so this loop grows quadratically with the number of
                // distinct values.
                foreach (var oferta in OfertasCollectionCopia)
                {
                    if (!colPuesto.Exists(p => p.Valor == oferta.Titulo))
                    {
                        colPuesto.Add(new ClaseGenerica(oferta.Titulo, oferta.Titulo));
                    }

                    if (!colProvincia.Exists(p => p.Valor == oferta.Provincia))
                    {
                        colProvincia.Add(new ClaseGenerica(oferta.Provincia, oferta.Provincia));
                    }

                    if (!colUbicacion.Exists(u => u.Valor == oferta.Poblacion))
                    {
                        colUbicacion.Add(new ClaseGenerica(oferta.Poblacion, oferta.Poblacion));
                    }
                }
            }

            // Rellenamos los filtros además de "Sin especificar"
            // Las seleccionadas ya se seleccionan (si no, el primero de la lista de filtros)
            var puestoSelected = SelectedPuesto;
            PuestoCollection = new ObservableCollection<ClaseGenerica>(colPuesto);
            // An empty Valor at index 0 means "no filter" to AplicarFiltros.
            PuestoCollection.Insert(0, new ClaseGenerica("", "Sin especificar"));
            if (puestoSelected != null)
            {
                // The earlier selection is restored by reference, even if it is no longer in the
                // rebuilt list.
                SelectedPuesto = puestoSelected;
            }
            else
            {
                SelectedPuesto = PuestoCollection[0];
            }

            var provinciaSelected = SelectedProvincia;
            ProvinciaCollection = new ObservableCollection<ClaseGenerica>(colProvincia);
            ProvinciaCollection.Insert(0, new ClaseGenerica("", "Sin especificar"));
            if (provinciaSelected != null)
            {
                SelectedProvincia = provinciaSelected;
            }
            else
            {
                SelectedProvincia = ProvinciaCollection[0];
            }

            var ubicacionSelected = SelectedUbicacion;
            UbicacionCollection = new ObservableCollection<ClaseGenerica>(colUbicacion);
            UbicacionCollection.Insert(0, new ClaseGenerica("", "Sin especificar"));
            // "Mi localidad" has to stay at index 1. AplicarFiltros finds it by comparing with
            // UbicacionCollection[1].Valor, and its Valor "0" is not empty, so it counts as an
            // active filter.
            UbicacionCollection.Insert(1, new ClaseGenerica("0", "|| Mi localidad"));

            // Si en los filtros se ha seleccionado Ubicación, se selecciona la última ubicación seleccionada
            if (ubicacionSelected != null)
            {
                SelectedUbicacion = ubicacionSelected;
            }
            else
            {
                // With no earlier choice, the default is the user's own town, so the first apply
                // asks for location.
                SelectedUbicacion = UbicacionCollection[1];
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Asks for location permission and the GPS fix, then maps the position to an entry in
    /// UbicacionCollection. It returns null when permission, GPS or geocoding gives no match, or
    /// when any step throws.
    /// </summary>
    public async Task<ClaseGenerica> AplicarUbicacionUsuario(bool bCargaInicial = false)
    {
        PermissionStatus status;
        ClaseGenerica SelectedUbicacionTemp = null;

        bool bPermiteUbicacionUsuario = false;

        try
        {
            // Runs on the main thread because the permission request and the alerts need the UI.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Comprobamos permisos de localización
#if ANDROID
                status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
#else
                // Outside Android there is no runtime permission to ask for.
                status = PermissionStatus.Granted;
#endif
                if (status == PermissionStatus.Granted)
                {
                    if (!locationSettings.isGpsAvailable())
                    {
                        // bGPSPedido limits the "enable GPS" prompt to one per view model
                        // instance. After a "yes", ActionRecuperarUbicacion is left to retry.
                        if (!bGPSPedido)
                        {
                            if (await App.miMainPage.DisplayAlert("Habilitar GPS", "Se solicita la ubicación para visualizar ofertas cercanas. ¿Quieres habilitar el GPS?", "Sí, habilitar ahora", "No"))
                            {
                                bGPSPedido = true;

                                locationSettings.OpenSettings();
                                ActionRecuperarUbicacion();
                            }
                            else
                            {
                                sMiLocalidad = " -- No permitida --";
                            }
                        }

                        bPermiteUbicacionUsuario = false;
                    }
                    else
                    {
                        bPermiteUbicacionUsuario = true;
                    }
                }
                else
                {
                    // Si no está concedido, lo solicitamos
                    status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                    if (status == PermissionStatus.Granted)
                    {
                        if (!locationSettings.isGpsAvailable())
                        {
                            if (!bGPSPedido)
                            {
                                if (await App.miMainPage.DisplayAlert("Habilitar GPS", "Se solicita la ubicación para visualizar ofertas cercanas. ¿Quieres habilitar el GPS?", "Sí, habilitar ahora", "No"))
                                {
                                    bGPSPedido = true;

                                    locationSettings.OpenSettings();
                                    ActionRecuperarUbicacion();
                                }
                            }

                            bPermiteUbicacionUsuario = false;
                        }
                        else
                        {
                            bPermiteUbicacionUsuario = true;
                        }
                    }
                    else
                    {
                        sMiLocalidad = " -- No permitida --";
                    }
                }

                if (bPermiteUbicacionUsuario)
                {
                    // High accuracy with a 5-second timeout; the load's token can cancel it.
                    var request = new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(5));

                    location = await Geolocation.GetLocationAsync(request, TokenSource.Token);

                    IEnumerable<Placemark> placemarks;
                    if (location != null)
                    {
                        placemarks = await Geocoding.Default.GetPlacemarksAsync(location.Latitude, location.Longitude);

                        var placemark = placemarks?.FirstOrDefault();

                        // sMiLocalidad is shown in the filter summary as "town/area".
                        sMiLocalidad = placemark.Locality + "/" + placemark.SubAdminArea;

                        // The first entry whose description contains the area or the town,
                        // ignoring case, is taken. The area is tried first in each comparison.
                        SelectedUbicacionTemp = UbicacionCollection.FirstOrDefault(h => h.Descripcion.Contains(placemark.SubAdminArea, StringComparison.CurrentCultureIgnoreCase) || h.Descripcion.Contains(placemark.Locality, StringComparison.CurrentCultureIgnoreCase));
                    }
                }
            });
        }
        catch (Exception ex)
        {
        }

        return SelectedUbicacionTemp;
    }

    /// <summary>
    /// Filters are cumulative in the order post, province, town, and each one applies only when its
    /// Valor is not empty. A full run rebuilds the summary, for example "Puesto: X, Provincia: Y,
    /// Localidad: Z". This method is async void, so callers cannot await it.
    /// </summary>
    public async void AplicarFiltros(bool bSoloActualizarUbicacion = false)
    {
        // Los filtros son acumulativos
        List<CardDataModel> listOfertas = null;

        try
        {
            // Only the town filter changes here. It keeps the post and province text from the last
            // full run, but it filters the unfiltered copy, because listOfertas is always null in
            // this branch.
            if (bSoloActualizarUbicacion)
            {
                if (SelectedUbicacion != null && !string.IsNullOrWhiteSpace(SelectedUbicacion.Valor))
                {
                    if (UbicacionCollection[1].Valor == SelectedUbicacion.Valor)
                    {
                        // Ubicación del usuario
                        var sTemp = await AplicarUbicacionUsuario();

                        // Without a geocoded match, filtering uses the "Mi localidad" entry itself
                        // and matches on its Valor "0".
                        sTemp ??= SelectedUbicacion;

                        if (listOfertas != null)
                        {
                            listOfertas = listOfertas.Where(o => o.Poblacion == sTemp.Valor).ToList();
                        }
                        else
                        {
                            listOfertas = OfertasCollectionCopia.Where(o => o.Poblacion == sTemp.Valor).ToList();
                        }

                        Filtros = sFiltrosSinUbicacion + (string.IsNullOrEmpty(sFiltrosSinUbicacion) ? "Mi Localidad: " + sMiLocalidad : ", Mi Localidad: " + sMiLocalidad);
                    }
                    else
                    {
                        // Ubicación seleccionada
                        if (listOfertas != null)
                        {
                            listOfertas = listOfertas.Where(o => o.Poblacion == SelectedUbicacion.Valor).ToList();
                        }
                        else
                        {
                            listOfertas = OfertasCollectionCopia.Where(o => o.Poblacion == SelectedUbicacion.Valor).ToList();
                        }

                        Filtros = sFiltrosSinUbicacion + (string.IsNullOrEmpty(sFiltrosSinUbicacion) ? "Localidad: " : ", Localidad: ") + SelectedUbicacion.Descripcion;
                    }

                    if (listOfertas != null)
                    {
                        OfertasCollection = new ObservableCollection<CardDataModel>(listOfertas);
                        OnPropertyChanged(nameof(OfertasCollection));
                    }
                    else
                    {
                        // Ningún filtro seleccionado (carga las ofertas copiadas)
                        OfertasCollection = OfertasCollectionCopia;
                    }
                }

                // This early return skips the NoHayDatos update below; the finally block still
                // clears IsBusy.
                return;
            }
            else
            {
                Filtros = "";
                sFiltrosSinUbicacion = "";

                if (OfertasCollectionCopia != null)
                {
                    if (SelectedPuesto != null && !string.IsNullOrWhiteSpace(SelectedPuesto.Valor))
                    {
                        listOfertas = OfertasCollectionCopia.Where(o => o.Titulo == SelectedPuesto.Valor).ToList();
                        Filtros = "Puesto: " + SelectedPuesto.Valor;
                    }

                    if (SelectedProvincia != null && !string.IsNullOrWhiteSpace(SelectedProvincia.Valor))
                    {
                        if (listOfertas != null)
                        {
                            listOfertas = listOfertas.Where(o => o.Provincia == SelectedProvincia.Valor).ToList();
                        }
                        else
                        {
                            listOfertas = OfertasCollectionCopia.Where(o => o.Provincia == SelectedProvincia.Valor).ToList();
                        }

                        Filtros += (string.IsNullOrEmpty(Filtros) ? "Provincia: " : ", Provincia: ") + SelectedProvincia.Valor;
                    }

                    // The summary text without the town is kept so that a later town-only update
                    // can add a new town to it.
                    sFiltrosSinUbicacion = Filtros;

                    if (SelectedUbicacion != null && !string.IsNullOrWhiteSpace(SelectedUbicacion.Valor))
                    {
                        if (UbicacionCollection[1].Valor == SelectedUbicacion.Valor)
                        {
                            // Ubicación del usuario
                            var sTemp = await AplicarUbicacionUsuario();

                            sTemp ??= SelectedUbicacion;

                            if (listOfertas != null)
                            {
                                listOfertas = listOfertas.Where(o => o.Poblacion == sTemp.Valor).ToList();
                            }
                            else
                            {
                                listOfertas = OfertasCollectionCopia.Where(o => o.Poblacion == sTemp.Valor).ToList();
                            }

                            Filtros += string.IsNullOrEmpty(Filtros) ? "Mi Localidad: " + sMiLocalidad : ", Mi Localidad: " + sMiLocalidad;
                        }
                        else
                        {
                            // Ubicación seleccionada
                            if (listOfertas != null)
                            {
                                listOfertas = listOfertas.Where(o => o.Poblacion == SelectedUbicacion.Valor).ToList();
                            }
                            else
                            {
                                listOfertas = OfertasCollectionCopia.Where(o => o.Poblacion == SelectedUbicacion.Valor).ToList();
                            }

                            Filtros += (string.IsNullOrEmpty(Filtros) ? "Localidad: " : ", Localidad: ") + SelectedUbicacion.Descripcion;
                        }
                    }

                    // A null list means no filter was active, so the full copy is shown as is.
                    if (listOfertas != null)
                    {
                        OfertasCollection = new ObservableCollection<CardDataModel>(listOfertas);
                        OnPropertyChanged(nameof(OfertasCollection));
                    }
                    else
                    {
                        // Ningún filtro seleccionado (carga las ofertas copiadas)
                        OfertasCollection = OfertasCollectionCopia;
                    }
                }
            }

            // The empty state follows the filtered result, not the server result.
            if (OfertasCollection == null || OfertasCollection.Count == 0)
            {
                NoHayDatos = true;
            }
            else
            {
                NoHayDatos = false;
            }
        }
        catch (Exception ex)
        {
        }
        finally
        {
            IsBusy = false;
        }
    }
    #endregion

    #region Acciones

    #endregion

    #region Parametros

    #endregion

    #region Propiedades
    /// <summary>
    /// The summary of the post and province filters from the last full AplicarFiltros run.
    /// </summary>
    public string sFiltrosSinUbicacion;

    bool bGPSPedido;

    [ObservableProperty]
    public string btnTexto;

    [ObservableProperty]
    public bool btnEnabled;

    [ObservableProperty]
    public ObservableCollection<CardDataModel> ofertasCollection;

    [ObservableProperty]
    public CardDataModel selectedOferta;

    [ObservableProperty]
    public ObservableCollection<ClaseGenerica> puestoCollection = new ObservableCollection<ClaseGenerica>();

    [ObservableProperty]
    public ClaseGenerica selectedPuesto;

    [ObservableProperty]
    public ObservableCollection<ClaseGenerica> provinciaCollection = new ObservableCollection<ClaseGenerica>();

    [ObservableProperty]
    public ClaseGenerica selectedProvincia;

    [ObservableProperty]
    public ObservableCollection<ClaseGenerica> ubicacionCollection = new ObservableCollection<ClaseGenerica>();

    [ObservableProperty]
    public ClaseGenerica selectedUbicacion;

    [ObservableProperty]
    public string ubicacionUsuario = "-- Ubicación sin especificar --";

    [ObservableProperty]
    public string filtros;

    [ObservableProperty]
    public bool esAlnevio;

    [ObservableProperty]
    public bool esTelsazo;

    [ObservableProperty]
    public bool esElneTec;

    [ObservableProperty]
    public bool mostrarFiltroOfertas;

    [ObservableProperty]
    public bool esVeltarenOTelsazoOElneTec;

    [ObservableProperty]
    public bool esVeltaren;

    [ObservableProperty]
    public bool noHayDatos;

    public bool Hoy;

    public bool Semana;

    /// <summary>
    /// Month is the default period.
    /// </summary>
    public bool Mes = true;

    public bool MisOfertas;

    public Microsoft.Maui.Devices.Sensors.Location location;

    /// <summary>
    /// Called after the user agrees to open the GPS settings, so the page can retry the location.
    /// </summary>
    public Action ActionRecuperarUbicacion;
    public Action ActionOfertasVeltaren;

    /// <summary>
    /// Holds the unfiltered offers from the last load; every filter starts from it.
    /// </summary>
    ObservableCollection<CardDataModel> OfertasCollectionCopia;

    public CancellationTokenSource TokenSource;
    #endregion
}
