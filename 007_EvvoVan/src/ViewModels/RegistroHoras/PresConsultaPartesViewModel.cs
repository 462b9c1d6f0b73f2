using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace EvvoVan.ViewModels.RegistroHoras;

public partial class PresConsultaPartesViewModel : ViewModelBase
{

    #region Constructor
    /// <summary>
    /// The service is stored first so it is set even if reading the settings below throws. Any
    /// exception is only printed to the debug output, so the view model is still built.
    /// </summary>
    public PresConsultaPartesViewModel(IDataPresencias dataPresencias)
    {

        try
        {
            this._dataPresencias = dataPresencias;
            // Default range: from the same moment one month back up to now. For example, 15 March
            // 10:00 gives 15 February 10:00 to 15 March 10:00.
            FechaDesde = DateTime.Now.AddMonths(-1);
            FechaHasta = DateTime.Now;
            // The customization code is stored uppercased, once. Other methods re-read the setting
            // and compare it against "CRIT" on their own.
            Personalizacion = App.miMainPage.SettingsService.Particularidades.ToUpper();
        }
        catch (Exception ex)
        {
            Debug.Print(ex.Message);
        }


    }


    #endregion


    #region Métodos de Instancia

    /// <summary>
    /// Optional preselection filters for the next CargaDatos, with -1 meaning "no filter". They are
    /// public so callers can set them before loading. The finally block of CargaDatos resets all
    /// three, so each filter applies to one load only.
    /// </summary>
    public int FiltroCentro = -1;
    public int FiltroCliente = -1;
    public int FiltroCenCli = -1;
    /// <summary>
    /// Empties the client and centro-cliente lists. When bLimpiaSeleccionados is false, the current
    /// selections are kept. CargaDatos relies on this to re-find the previously chosen client and
    /// centro after the lists are fetched again.
    /// </summary>
    private void LimpiaCombos(bool bLimpiaSeleccionados = true)
    {
        try
        {
            ClienteCollection.Clear();
            if (bLimpiaSeleccionados)
            {
                SelectedCliente = null;
            }
            CentroClienteCollection.Clear();
            CustomCentroClienteCollection.Clear();
            if (bLimpiaSeleccionados)
            {
                SelectedCentroCliente = null;
            }
        }
        catch (Exception ex)
        {
            Debug.Print(ex.Message);
        }
    }

    /// <summary>
    /// Rebuilds the centro-cliente list shown for the newly selected client. It does nothing while
    /// IsBusy or IsBusyInicial is set. That way, selections that CargaDatos assigns itself don't
    /// trigger a second rebuild in the middle of its own list building.
    /// </summary>
    [RelayCommand]
    public async void SelectedClienteChanged()
    {
        try
        {
            if (!IsBusy && !IsBusyInicial)
            {
                if (SelectedCliente != null)
                {
                    CustomCentroClienteCollection.Clear();
                    if (CentroClienteCollection.Count > 0)
                    {
                        // Only centros whose Centro and Cliente match the selected client's Centro
                        // and Codigo are kept. Copies are added, so the full
                        // CentroClienteCollection stays untouched for later client changes.
                        foreach (CentroCliente tmpCenCli in CentroClienteCollection.Where(cencli => cencli.Centro == SelectedCliente.Centro && cencli.Cliente == SelectedCliente.Codigo))
                        {
                            CustomCentroClienteCollection.Add(new CentroCliente
                            {
                                Empresa = tmpCenCli.Empresa,
                                Centro = tmpCenCli.Centro,
                                Cliente = tmpCenCli.Cliente,
                                Codigo = tmpCenCli.Codigo,
                                Nombre = tmpCenCli.Nombre
                            });
                        }
                        CustomCentroClienteCollection.Insert(0, new CentroCliente { Empresa = SelectedCliente.Empresa, Centro = -1, Cliente = -1, Codigo = -1, Nombre = "-- Todos --" });
                        SelectedCentroCliente = CustomCentroClienteCollection[0];
                    }
                    else
                    {
                        // With no centros loaded at all, not even the sentinel is added, so the
                        // selection stays empty. CargaDatos then does not query entries.
                        SelectedCentroCliente = null;

                    }
                }
                else
                {
                    if (CustomCentroClienteCollection != null)
                    {
                        CustomCentroClienteCollection.Clear();
                    }
                    SelectedCentroCliente = null;

                }
            }
        }
        catch (Exception ex)
        {
            // Failures are shown to the user. The centro data and selection are then dropped so no
            // stale centro stays selected for the new client.
            await App.miMainPage.DisplayAlert("¡Atención!", "Se ha producido un imprevisto: " + ex.Message, "Ok");
            CentroClienteCollection.Clear();
            SelectedCentroCliente = null;

        }

    }

    /// <summary>
    /// Selects the first entry of the full CentroClienteCollection, then the first entry whose
    /// Codigo equals FiltroCenCli, if that filter is set. Only Codigo is compared, not Centro or
    /// Cliente. An empty collection makes the index throw, and the exception is swallowed. The
    /// finally block clears the filter in every case.
    /// </summary>
    private void BuscaCenCli()
    {

        try
        {
            SelectedCentroCliente = CentroClienteCollection[0];
            if (FiltroCenCli != -1)
            {
                foreach (CentroCliente cc in CentroClienteCollection)
                {
                    if (cc.Codigo == FiltroCenCli)
                    {
                        SelectedCentroCliente = cc;
                        break;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            FiltroCenCli = -1;
        }
    }

    /// <summary>
    /// Reloads the lists and entries. IsBusyInicial acts as a re-entry guard: a call made while a
    /// load is running returns at once without doing anything. The cargaInicial parameter is not
    /// read.
    /// </summary>
    public async Task CargaDatos(bool cargaInicial = false)
    {
        if (IsBusyInicial == false)
        {
            try
            {
                IsBusyInicial = true;
                // Per-concept path: CRIT customization with a contract flagged
                // UsaPartesPorConcepto. This skips the client and centro cascade and queries by
                // the Contrato fields. Contrato must be set before calling, because only this
                // condition dereferences it.
                if ((App.miMainPage.SettingsService.Particularidades.ToUpper() == "CRIT") && (Contrato.UsaPartesPorConcepto))
                {
                    HorasTotales = 0;
                    SelectedParte = null;
                    ParteDataCollection = null;
                    ParteDataCollection = await _dataPresencias.GetPartesPorConceptos(App.miMainPage.SettingsService.BBDD.ToString(),
                                                                      Contrato.Empresa,
                                                                      Contrato.CentroxContra,
                                                                      Contrato.Cliente,
                                                                      Contrato.CentroCliente,
                                                                      Contrato.Contrato,
                                                                      App.miMainPage.SettingsService.Trabajador,
                                                                      FechaDesde,
                                                                      FechaHasta,
                                                                      SoloDiscrepancias);
                    // The service reports errors as a single item whose Mensaje contains "KO". The
                    // text after the first '-' is shown, so a Mensaje of "KO-timeout" shows
                    // "timeout". Unlike the other path, NoHayDatos is left unchanged here.
                    if ((ParteDataCollection.Count == 1) && (ParteDataCollection[0].Mensaje != null) && (ParteDataCollection[0].Mensaje.Contains("KO")))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido cargar los partes: " + ParteDataCollection[0].Mensaje.Split('-')[1], "Ok");
                        LimpiaCombos();
                    }
                    else
                    {
                        foreach (Parte p in ParteDataCollection)
                        {
                            // HorasTotales was reset to 0 above, so the total covers only this
                            // load. For example, entries of 8 and 4.5 hours give 12.5.
                            HorasTotales += p.TotalHorasPresencia;
                        }
                        if (ParteDataCollection.Count == 0)
                        {
                            NoHayDatos = true;
                        }
                        else
                        {
                            NoHayDatos = false;
                        }
                    }
                }
                else
                {
                    SelectedParte = null;
                    HorasTotales = 0;
                    // A new token source is created for each cascade load and passed to the client
                    // and entry queries. The per-concept path does not use one.
                    TokenSource = new CancellationTokenSource();
                    // The selections are kept (false) so they can be matched against the freshly
                    // loaded lists below.
                    LimpiaCombos(false);
                    ParteDataCollection = null;
                    ClienteCollection = await _dataPresencias.GetClientesConPartes(App.miMainPage.SettingsService.BBDD.ToString(),
                                                                                  App.miMainPage.SettingsService.Empresa,
                                                                                  App.miMainPage.SettingsService.Trabajador,
                                                                                  TokenSource);
                    if (ClienteCollection.Count > 0)
                    {
                        // Unlike the entry checks, the error marker is checked on the first item
                        // whatever the count is.
                        if ((ClienteCollection[0].Mensaje != null) && (ClienteCollection[0].Mensaje.Contains("KO")))
                        {
                            await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido cargar los clientes: " + ClienteCollection[0].Mensaje.Split('-')[1], "Ok");
                            LimpiaCombos();
                            NoHayDatos = true;
                            return;
                        }
                        // Client choice, in order of priority: the Centro+Codigo filter pair if
                        // both are set and present, then the previous selection by the same keys,
                        // and otherwise the first client. Any runs before Single so that a missing
                        // match falls back instead of throwing. Two matching clients would still
                        // make Single throw, and the outer catch would report it.
                        if ((FiltroCentro != -1) && (FiltroCliente != -1))
                        {
                            if (ClienteCollection.Any(cliente => cliente.Centro == FiltroCentro && cliente.Codigo == FiltroCliente))
                            {
                                SelectedCliente = ClienteCollection.Single(cliente => cliente.Centro == FiltroCentro && cliente.Codigo == FiltroCliente);
                            }
                            else
                            {
                                SelectedCliente = ClienteCollection[0];
                            }
                        }
                        else
                        {
                            if ((SelectedCliente != null) && (SelectedCliente.Codigo != -1))
                            {
                                if (ClienteCollection.Any(cliente => cliente.Centro == SelectedCliente.Centro && cliente.Codigo == SelectedCliente.Codigo))
                                {
                                    SelectedCliente = ClienteCollection.Single(cliente => cliente.Centro == SelectedCliente.Centro && cliente.Codigo == SelectedCliente.Codigo);
                                }
                                else
                                {
                                    SelectedCliente = ClienteCollection[0];
                                }
                            }
                            else
                            {
                                SelectedCliente = ClienteCollection[0];
                            }
                        }

                    }
                    else
                    {
                        // An empty client list ends the load here. The finally block still runs
                        // and releases IsBusyInicial.
                        LimpiaCombos();
                        NoHayDatos = true;
                        return;
                    }

                    if (SelectedCliente != null)
                    {
                        // Every centro-cliente for the selected client's company is fetched, with
                        // -1 as the third argument. They are narrowed to the selected client in
                        // CustomCentroClienteCollection.
                        CentroClienteCollection = await _dataPresencias.GetCenCliConPartes(App.miMainPage.SettingsService.BBDD.ToString(),
                                                                                       SelectedCliente.Empresa,
                                                                                       -1,
                                                                                       App.miMainPage.SettingsService.Trabajador);
                        if (CentroClienteCollection.Count > 0)
                        {
                            if ((CentroClienteCollection[0].Mensaje != null) && (CentroClienteCollection[0].Mensaje.Contains("KO")))
                            {
                                await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido cargar los centros del cliente: " + CentroClienteCollection[0].Mensaje.Split('-')[1], "Ok");
                                LimpiaCombos();
                                NoHayDatos = true;
                                return;
                            }
                            if (SelectedCliente.Codigo != -1)
                            {
                                // CustomCentroClienteCollection was emptied by LimpiaCombos(false)
                                // above, so this adds to an empty list. Clearing it is what stops
                                // entries from piling up across reloads.
                                foreach (CentroCliente tmpCenCli in CentroClienteCollection.Where(cencli => cencli.Centro == SelectedCliente.Centro && cencli.Cliente == SelectedCliente.Codigo))
                                {
                                    CustomCentroClienteCollection.Add(new CentroCliente
                                    {
                                        Empresa = tmpCenCli.Empresa,
                                        Centro = tmpCenCli.Centro,
                                        Cliente = tmpCenCli.Cliente,
                                        Codigo = tmpCenCli.Codigo,
                                        Nombre = tmpCenCli.Nombre
                                    });
                                }
                                CustomCentroClienteCollection.Insert(0, new CentroCliente { Empresa = SelectedCliente.Empresa, Centro = -1, Cliente = -1, Codigo = -1, Nombre = "-- Todos --" });

                                // Centro choice mirrors the client choice. The full filter triple
                                // is tried first, then the previous selection matched on Centro,
                                // Cliente and Codigo, and finally the sentinel at index 0.
                                if ((FiltroCentro != -1) && (FiltroCliente != -1) && (FiltroCenCli != -1))
                                {
                                    if (CustomCentroClienteCollection.Any(cencli => cencli.Centro == FiltroCentro && cencli.Cliente == FiltroCliente && cencli.Codigo == FiltroCenCli))
                                    {
                                        SelectedCentroCliente = CustomCentroClienteCollection.Single(cencli => cencli.Centro == FiltroCentro && cencli.Cliente == FiltroCliente && cencli.Codigo == FiltroCenCli);
                                    }
                                    else
                                    {
                                        SelectedCentroCliente = CustomCentroClienteCollection[0];
                                    }

                                }
                                else
                                {
                                    if ((SelectedCentroCliente != null) && (SelectedCentroCliente.Codigo != -1))
                                    {
                                        if (CustomCentroClienteCollection.Any(cencli => cencli.Centro == SelectedCentroCliente.Centro && cencli.Cliente == SelectedCentroCliente.Cliente && cencli.Codigo == SelectedCentroCliente.Codigo))
                                        {
                                            SelectedCentroCliente = CustomCentroClienteCollection.Single(cencli => cencli.Centro == SelectedCentroCliente.Centro && cencli.Cliente == SelectedCentroCliente.Cliente && cencli.Codigo == SelectedCentroCliente.Codigo);
                                        }
                                        else
                                        {
                                            SelectedCentroCliente = CustomCentroClienteCollection[0];
                                        }
                                    }
                                    else
                                    {
                                        SelectedCentroCliente = CustomCentroClienteCollection[0];
                                    }
                                }
                            }
                            else
                            {
                                CustomCentroClienteCollection.Insert(0, new CentroCliente { Empresa = SelectedCliente.Empresa, Centro = -1, Cliente = -1, Codigo = -1, Nombre = "-- Todos --" });
                                SelectedCentroCliente = CustomCentroClienteCollection[0];
                            }

                        }
                        else
                        {
                            LimpiaCombos();
                            NoHayDatos = true;
                            return;
                        }
                    }
                    else
                    {
                        if (CentroClienteCollection != null)
                        {
                            CentroClienteCollection.Clear();
                        }
                        if (CustomCentroClienteCollection != null)
                        {
                            CustomCentroClienteCollection.Clear();
                        }
                        SelectedCentroCliente = null;
                    }
                    if ((SelectedCliente != null) && (SelectedCentroCliente != null))
                    {
                        // SelectedCentroCliente.Codigo may be the sentinel's -1, meaning all
                        // centros of the client. FechaDesde, FechaHasta and SoloDiscrepancias are
                        // sent as they are.
                        ParteDataCollection = await _dataPresencias.GetPartes(App.miMainPage.SettingsService.BBDD.ToString(),
                                                                             SelectedCliente.Empresa,
                                                                             SelectedCliente.Centro,
                                                                             SelectedCliente.Codigo,
                                                                             SelectedCentroCliente.Codigo,
                                                                             App.miMainPage.SettingsService.Trabajador,
                                                                             FechaDesde,
                                                                             FechaHasta,
                                                                             SoloDiscrepancias,
                                                                             TokenSource);

                        if ((ParteDataCollection.Count == 1) && (ParteDataCollection[0].Mensaje != null) && (ParteDataCollection[0].Mensaje.Contains("KO")))
                        {
                            await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido cargar los partes: " + ParteDataCollection[0].Mensaje.Split('-')[1], "Ok");
                            LimpiaCombos();
                            NoHayDatos = true;
                            return;
                        }
                        foreach (Parte p in ParteDataCollection)
                        {
                            HorasTotales += p.TotalHorasPresencia;
                        }
                    }

                    // NoHayDatos is true only when the query returned an empty list.
                    if (ParteDataCollection.Count == 0)
                    {
                        NoHayDatos = true;
                    }
                    else
                    {
                        NoHayDatos = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unexpected errors are shown and the lists cleared, selections included. The
                // finally block still releases the busy flag.
                await App.miMainPage.DisplayAlert("¡Atención!", "Se ha producido un imprevisto: " + ex.Message, "Ok");
                LimpiaCombos();
            }
            finally
            {
                // This runs after early returns and errors too. It releases the guard, marks a
                // load as done whatever the outcome, and discards the one-shot filters.
                IsBusyInicial = false;
                CargaInicialRealizada = true;
                FiltroCentro = -1;
                FiltroCliente = -1;
                FiltroCenCli = -1;
            }
        }


    }

    /// <summary>
    /// Opens the tapped entry, passed under "SELECCIONADO". The target page depends on the same
    /// CRIT plus per-concept test that CargaDatos uses, so an entry opens in the editor matching
    /// how it was loaded. Navigation errors are swallowed.
    /// </summary>
    [RelayCommand]
    public async void AbrirParte(Parte parteSeleccionado)
    {

        IDictionary<string, object> routeParameters = new Dictionary<string, object>();
        try
        {

            routeParameters.Add("SELECCIONADO", parteSeleccionado);
            if ((App.miMainPage.SettingsService.Particularidades.ToUpper() == "CRIT") && (Contrato.UsaPartesPorConcepto))
            {
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaParte.PageRoute, routeParameters, true);
            }
            else
            {
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaPresencia.PageRoute, routeParameters, true);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Starts a new entry, marked with "NUEVO" = "S". IsBusy is held for the duration and reset in
    /// finally, including after the early returns.
    /// </summary>
    [RelayCommand]
    public async void NuevoParte()
    {
        IDictionary<string, object> routeParameters = new Dictionary<string, object>();
        ObservableCollection<ContratoActivo> contratos = new ObservableCollection<ContratoActivo>();
        try
        {
            IsBusy = true;
            routeParameters.Add("NUEVO", "S");

            // Under CRIT, the current Contrato is passed as it is and UsaPartesPorConcepto chooses
            // the capture page. No contract lookup is made.
            if (App.miMainPage.SettingsService.Particularidades.ToUpper() == "CRIT")
            {
                if (Contrato.UsaPartesPorConcepto)
                {
                    routeParameters.Add("CONTRATO", Contrato);
                    await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaParte.PageRoute, routeParameters, true);
                }
                else
                {
                    routeParameters.Add("CONTRATO", Contrato);
                    await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaPresencia.PageRoute, routeParameters, true);
                }
            }
            else
            {
                // Otherwise the worker's selectable contracts are fetched with 3 as the last
                // argument. The "TIPO" value passed on below is also "3".
                contratos = await _dataPresencias.GetSeleccionContrato(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador, 3);
                // A single item carrying "KO" is an error report, not a contract, so it is checked
                // before the count branches.
                if ((contratos.Count == 1) && (contratos[0].Mensaje != null) && (contratos[0].Mensaje.Contains("KO")))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los contratos: " + contratos[0].Mensaje.Split('-')[1], "Ok");
                    return;
                }
                else
                {
                    // With two or more contracts the user must choose one on the selection page.
                    // Exactly one goes straight to capture as "CONTRATOUNICO". None is refused
                    // with a message.
                    if (contratos.Count > 1)
                    {
                        routeParameters.Add("TIPO", "3");
                        routeParameters.Add("CONTRATOS", contratos);
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaSeleccione.PageRoute, routeParameters, true);
                    }
                    else
                    {
                        if (contratos.Count == 1)
                        {
                            routeParameters.Add("CONTRATOUNICO", contratos[0]);
                            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaPresencia.PageRoute, routeParameters, true);
                        }
                        else
                        {
                            await App.miMainPage.DisplayAlert("¡Atención!", "No puede insertar un nuevo parte, porque no tiene ningún contrato activo", "Ok");
                            return;
                        }
                    }
                }
            }

        }
        catch (Exception)
        {
        }
        finally
        {
            IsBusy = false;
        }
    }

    #endregion


    #region Propiedades


    /// <summary>
    /// The contract the screen works on. CargaDatos, AbrirParte and NuevoParte read it whenever the
    /// customization is "CRIT".
    /// </summary>
    [ObservableProperty]
    public ContratoActivo contrato;

    /// <summary>
    /// Start of the query range, passed unchanged to the entry queries. It defaults to one month
    /// before construction.
    /// </summary>
    [ObservableProperty]
    public DateTime fechaDesde;

    [ObservableProperty]
    public DateTime fechaHasta;

    [ObservableProperty]
    public Cliente selectedCliente;

    [ObservableProperty]
    public CentroCliente selectedCentroCliente;

    [ObservableProperty]
    public Parte selectedParte;

    [ObservableProperty]
    public bool hayDiscrepancia;

    [ObservableProperty]
    public bool hayOtrosConceptos;

    /// <summary>
    /// Sum of TotalHorasPresencia over the entries of the latest load. It is reset to 0 at the
    /// start of each load.
    /// </summary>
    [ObservableProperty]
    public double horasTotales;

    /// <summary>
    /// Passed to both entry queries. Its effect on the result is decided by the service.
    /// </summary>
    [ObservableProperty]
    public bool soloDiscrepancias;
    [ObservableProperty]
    public string personalizacion;

    /// <summary>
    /// Entries of the latest load. It is set to null before each query and replaced by the
    /// service's result.
    /// </summary>
    [ObservableProperty]
    public ObservableCollection<Models.Parte> parteDataCollection = new();

    [ObservableProperty]
    public ObservableCollection<Models.Cliente> clienteCollection = new();

    /// <summary>
    /// All centros-cliente returned for the selected client's company. It is the source from which
    /// CustomCentroClienteCollection is filtered.
    /// </summary>
    [ObservableProperty]
    public ObservableCollection<Models.CentroCliente> centroClienteCollection = new();

    [ObservableProperty]
    public ObservableCollection<Models.CentroCliente> customCentroClienteCollection = new();
    /// <summary>
    /// Set true at the end of every CargaDatos call, whether it succeeded or failed.
    /// </summary>
    public bool CargaInicialRealizada;

    [ObservableProperty]
    public bool noHayDatos;

    /// <summary>
    /// True while CargaDatos runs. It guards against overlapping loads and mutes
    /// SelectedClienteChanged during that time.
    /// </summary>
    [ObservableProperty]
    public bool isBusyInicial;


    public IDataPresencias? _dataPresencias;

    public CancellationTokenSource? TokenSource;
    #endregion
}
