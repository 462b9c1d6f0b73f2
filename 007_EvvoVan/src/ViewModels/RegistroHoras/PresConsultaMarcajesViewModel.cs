/*
 * Backs a screen that queries the current worker's time records over a date range, which defaults
 * to the past month. CargaDatos is the single loading path. With CargaCentros true it first
 * reloads the centre/client entries that have records, keeps or picks a selection, and then loads
 * the records for that selection. With false it reloads only the records for the current
 * selection. A single returned item whose Mensaje contains "KO" means no data. IsBusy and
 * IsRefreshing stay true for the whole call.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using EvvoVan.ViewModels.Base;

namespace EvvoVan.ViewModels.RegistroHoras
{
    public partial class PresConsultaMarcajesViewModel : ViewModelBase
    {
        /// <summary>
        /// Service used by CargaDatos for both the centre/client query and the per-selection record
        /// query.
        /// </summary>
        IDataPresencias _dataPresencias;
        /// <summary>
        /// Supplies the database, company and worker passed to the queries.
        /// </summary>
        ISettingsService _settingsService;

        [ObservableProperty]
        bool isRefreshing;

        [ObservableProperty]
        DateTime fechaDesde;
        /// <summary>
        /// Together with FechaDesde, forms the range passed to both queries.
        /// </summary>
        [ObservableProperty]
        DateTime fechaHastaLuego;
        [ObservableProperty]
        ObservableCollection<CentroCliente> cenCliConMarcajes;

        /// <summary>
        /// Its Empresa, Centro, Cliente and Codigo identify which records GetMarcajeFechas loads.
        /// </summary>
        [ObservableProperty]
        CentroCliente selectedCentroCliente;
        [ObservableProperty]
        ObservableCollection<MarcajeFecha> marcajeFechas;
        /// <summary>
        /// Set true on the KO marker, on an empty centre list, or on any exception in CargaDatos.
        /// </summary>
        [ObservableProperty]
        bool noHayDatos;

        /// <summary>
        /// Replaced at the start of every CargaDatos call and passed to both service calls, so
        /// cancelling it affects only the call in progress.
        /// </summary>
        public CancellationTokenSource TokenSource;

        public PresConsultaMarcajesViewModel(IDataPresencias dataPresencias)
        {
            try
            {
                _dataPresencias = new DataPresencias();

                // The cast requires a SettingsService instance. Any exception here is caught and
                // leaves the remaining fields unset.
                _settingsService = (SettingsService)App.miMainPage.SettingsService;

                CenCliConMarcajes = new ObservableCollection<CentroCliente>();
                MarcajeFechas = new ObservableCollection<MarcajeFecha>();

                // AddMonths clamps the day, so day 31 becomes the last day of a shorter previous
                // month.
                FechaDesde = DateTime.Now.AddMonths(-1);
                FechaHastaLuego = DateTime.Now;
                NoHayDatos = false;
            }
            catch (Exception ex)
            {
                return;
            }
        }

        public async Task CargaDatos(bool CargaCentros)
        {
            try
            {
                IsBusy = true;
                IsRefreshing = true;
                NoHayDatos = false;

                TokenSource = new();

                if (CargaCentros)
                {                    
                    ObservableCollection<CentroCliente> temporal = await _dataPresencias.GetCenCliConMarcajes(_settingsService.BBDD.ToString(), 
                        _settingsService.Empresa, _settingsService.Trabajador, FechaDesde, FechaHastaLuego, TokenSource);

                    // Assigns a new collection instance instead of filling the existing one, so
                    // the property raises its change notification.
                    CenCliConMarcajes = temporal;
                    
                    if (CenCliConMarcajes.Count > 0)
                    {
                        //Si la primera ocurrencia es KO, sabemos que no hay datos en el servicio
                        if (CenCliConMarcajes.Count == 1 && CenCliConMarcajes[0].Mensaje != null && CenCliConMarcajes[0].Mensaje.Contains("KO"))
                        {
                            NoHayDatos = true;
                            return;
                        }

                        // Cuando ya tenemos una ocurrencia seleccionada, se vuelve a asignar pasando por null
                        // para forzar la notificación del cambio
                        if (SelectedCentroCliente != null)
                        {
                            // Entries match on Centro, Cliente and Codigo. If two entries matched,
                            // Single would throw and the catch would set NoHayDatos.
                            if (CenCliConMarcajes.Any(cencli => cencli.Centro == SelectedCentroCliente.Centro &&
                                cencli.Cliente == SelectedCentroCliente.Cliente && cencli.Codigo == SelectedCentroCliente.Codigo))
                            {
                                CentroCliente tempo = CenCliConMarcajes.Single(cencli => cencli.Centro == SelectedCentroCliente.Centro &&
                                    cencli.Cliente == SelectedCentroCliente.Cliente && cencli.Codigo == SelectedCentroCliente.Codigo);
                                SelectedCentroCliente = null;
                                SelectedCentroCliente = tempo;
                            }
                            //En el caso de que la que estabamos buscando no esté, selecciona la primera ocurrencia para forzar cargar los marcajes
                            else
                            {
                                SelectedCentroCliente = null;
                                SelectedCentroCliente = CenCliConMarcajes[0];
                            }
                        }
                        //Y la primera ocurrencia que buscaremos siempre será la primera de los datos
                        else
                        {
                            // With no earlier selection, the first entry is chosen so that its
                            // records load below.
                            SelectedCentroCliente = CenCliConMarcajes[0];
                        }
                    }
                    else
                    {
                        // Clears the selection and the records so that nothing from a previous
                        // site or range stays on screen over an empty site list.
                        SelectedCentroCliente = null;
                        MarcajeFechas.Clear();
                        NoHayDatos = true;
                        return;
                    }
                }

                // Reached with CargaCentros false, or after a selection was made. With no
                // selection, nothing loads and NoHayDatos stays false.
                if(SelectedCentroCliente != null)
                {
                    if (MarcajeFechas != null)
                    {
                        // Cleared before the await so old records do not stay visible while the
                        // new ones load.
                        MarcajeFechas.Clear();
                    }

                    ObservableCollection<MarcajeFecha> datosTemporales = await _dataPresencias.GetMarcajeFechas(_settingsService.BBDD.ToString(),
                        SelectedCentroCliente.Empresa, SelectedCentroCliente.Centro, SelectedCentroCliente.Cliente, SelectedCentroCliente.Codigo,
                            _settingsService.Trabajador, FechaDesde, FechaHastaLuego, TokenSource);

                    MarcajeFechas = datosTemporales;
                    
                    //En el caso de que por algún motivo, la ocurrencia seleccionada no tenga marcajes, informamos de ello  
                    if (MarcajeFechas.Count == 1 && MarcajeFechas[0].Mensaje != null && MarcajeFechas[0].Mensaje.Contains("KO"))
                    {
                        NoHayDatos = true;
                    }
                }                
            }
            catch (Exception ex)
            {
                // Covers any failure, including cancellation through TokenSource.
                NoHayDatos = true;
                return;
            }
            finally
            {
                // Runs after the early returns too, so both flags always reset.
                IsBusy = false;
                IsRefreshing = false;
            }
        }

    }
}
