/*
 * Loads two lists of vacation requests for a page and keeps the filter choices that drive them:
 * the user's own requests (CargaDatos) and the requests the user may authorise
 * (CargaDatosAutorizar). Both loaders first fill the type and status lists and default the
 * selections. They then query the IDataSolicitudesVacaciones service with the date range and
 * selected values, and set NoHayDatos from the result. The shared IsBusy flag stops a second load,
 * or the company-change command, from starting while one is running. The authorise path also loads
 * companies and then centres for the chosen company, and SelectedEmpresaChanged reloads only the
 * centres.
 */
using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Navigation;
using EvvoVan.ViewModels.Base;

namespace EvvoVan.ViewModels.Solicitudes
{
    internal partial class SolicitudesVacacionesViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved once in the constructor and used by every load.
        /// </summary>
        private IDataSolicitudesVacaciones DataSolicitud;

        /// <summary>
        /// Results of CargaDatos; each load replaces the instance rather than refilling it.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<SolicitudVacaciones> solicitudDataCollection;

        /// <summary>
        /// Results of CargaDatosAutorizar, kept apart from the user's own list.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<SolicitudVacaciones> solicitudAutorizarDataCollection;

        /// <summary>
        /// True when the last load returned nothing or returned only a server message.
        /// </summary>
        [ObservableProperty]
        public bool noHayDatos;

        [ObservableProperty]
        public string textoCargar;

        [ObservableProperty]
        public DateTime fechaDesde;

        [ObservableProperty]
        public DateTime fechaHasta;

        [ObservableProperty]
        public ClaseGenerica selectedTipo;

        [ObservableProperty]
        public ClaseGenerica selectedEstado;

        [ObservableProperty]
        public ClaseGenerica selectedEmpresa;

        [ObservableProperty]
        public ClaseGenerica selectedCentro;

        /// <summary>
        /// An empty string means no filter and is sent as -1; any other value must parse as an int.
        /// </summary>
        [ObservableProperty]
        public string contrato = "";

        [ObservableProperty]
        public string numeroSolicitud = "";

        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> tipoCollection = new ObservableCollection<ClaseGenerica>();

        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> estadoCollection = new ObservableCollection<ClaseGenerica>();

        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> empresasCollection = new ObservableCollection<ClaseGenerica>();

        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> centrosCollection = new ObservableCollection<ClaseGenerica>();

        /// <summary>
        /// A new source is created at the start of each load and passed to the type, status and
        /// request queries; the company and centre queries do not receive it.
        /// </summary>
        public System.Threading.CancellationTokenSource TokenSource;

        public SolicitudesVacacionesViewModel()
        {
            try
            {
                // Falls back to a direct instance when no implementation is registered with
                // DependencyService.
                DataSolicitud = DependencyService.Get<IDataSolicitudesVacaciones>() ?? new DataSolicitudesVacaciones();
                SolicitudDataCollection = new ObservableCollection<SolicitudVacaciones>();
                SolicitudAutorizarDataCollection = new ObservableCollection<SolicitudVacaciones>();
                // The default filter runs from one month before the current time up to now.
                FechaDesde = DateTime.Now.AddMonths(-1);
                FechaHasta = DateTime.Now;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// async void, so callers cannot await it and exceptions never reach them; any failure ends
        /// the load with IsBusy reset.
        /// </summary>
        public async void CargaDatos()
        {
            if (IsBusy)
                return;
            try
            {
                TextoCargar = "Obteniendo solicitudes...";
                IsBusy = true;
                TipoCollection.Clear();
                TokenSource = new System.Threading.CancellationTokenSource();
                // Clear empties the old bound list, and the assignment then swaps in the service's
                // collection, raising the property change.
                TipoCollection = await DataSolicitud.GetTiposSolicitud(true, TokenSource);
                // An existing selection is kept across reloads, and only a missing one defaults to
                // the first entry.
                if (TipoCollection.Count > 0 && SelectedTipo is null)
                    SelectedTipo = TipoCollection[0];
                EstadoCollection.Clear();
                EstadoCollection = await DataSolicitud.GetTiposEstado(TokenSource);
                if (EstadoCollection.Count > 0 && SelectedEstado is null)
                    SelectedEstado = EstadoCollection[0];
                SolicitudDataCollection.Clear();
                // Dates are sent as dd/MM/yyyy strings together with the Valor of the selected
                // type and status.
                SolicitudDataCollection = await DataSolicitud.GetSolicitudesVacaciones(App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador, FechaDesde.ToString("dd/MM/yyyy"), FechaHasta.ToString("dd/MM/yyyy"), SelectedTipo.Valor, SelectedEstado.Valor, TokenSource);
                if (SolicitudDataCollection is null || SolicitudDataCollection.Count == 0)
                    NoHayDatos = true;
                else
                {
                    // A single row carrying a non-blank Mensaje is treated as a server message,
                    // not as data. It is shown with any "KO-" removed, so "KO-Sin datos" displays
                    // "Sin datos", and then the list is emptied.
                    if (SolicitudDataCollection.Count == 1 && !string.IsNullOrWhiteSpace(SolicitudDataCollection[0].Mensaje))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", SolicitudDataCollection[0].Mensaje.Replace("KO-", ""), "Aceptar");
                        SolicitudDataCollection.Clear();
                        NoHayDatos = true;
                        return;
                    }
                    NoHayDatos = false;
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Runs on every exit path, including the early returns and the catch, so the next
                // load is not blocked.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same flow as CargaDatos, but the query is scoped by company, centre, request number and
        /// contract, and its results go to SolicitudAutorizarDataCollection.
        /// </summary>
        public async void CargaDatosAutorizar()
        {
            if (IsBusy)
                return;
            try
            {
                TextoCargar = "Obteniendo solicitudes...";
                IsBusy = true;
                TipoCollection.Clear();
                TokenSource = new System.Threading.CancellationTokenSource();
                TipoCollection = await DataSolicitud.GetTiposSolicitud(true, TokenSource);
                if (TipoCollection.Count > 0 && SelectedTipo is null)
                    SelectedTipo = TipoCollection[0];
                EmpresasCollection.Clear();
                EmpresasCollection = await DataSolicitud.GetEmpresasConPermiso(App.miMainPage.SettingsService.Usuario, App.miMainPage.SettingsService.CodigoCandidato.ToString(), App.miMainPage.SettingsService.Empresa.ToString(), "SOL");
                // Centres are fetched here only when no company was selected yet; after that,
                // SelectedEmpresaChanged handles them.
                if (EmpresasCollection.Count > 0 && SelectedEmpresa is null)
                {
                    SelectedEmpresa = EmpresasCollection[0];
                    CentrosCollection.Clear();
                    CentrosCollection = await DataSolicitud.GetCentrosConPermiso(App.miMainPage.SettingsService.Usuario, App.miMainPage.SettingsService.CodigoCandidato.ToString(), App.miMainPage.SettingsService.Empresa.ToString(), "SOL", SelectedEmpresa.Codigo);
                    if (CentrosCollection.Count > 0 && SelectedCentro is null)
                        SelectedCentro = CentrosCollection[0];
                }
                EstadoCollection.Clear();
                EstadoCollection = await DataSolicitud.GetTiposEstado(TokenSource);
                if (EstadoCollection.Count > 0 && SelectedEstado is null)
                    SelectedEstado = EstadoCollection[1];
                SolicitudAutorizarDataCollection.Clear();
                // Without both a company and a centre, no query runs and the emptied list sets
                // NoHayDatos to true. A non-numeric request number or contract makes int.Parse
                // throw, which ends the load in the catch.
                if (SelectedEmpresa is not null && SelectedCentro is not null)
                    SolicitudAutorizarDataCollection = await DataSolicitud.GetSolicitudesVacacionesAutorizar(App.miMainPage.SettingsService.CodigoCandidato.ToString(), SelectedEmpresa.Codigo, SelectedCentro.Codigo, NumeroSolicitud != "" ? int.Parse(NumeroSolicitud) : -1, Contrato != "" ? int.Parse(Contrato) : -1, -1, FechaDesde.ToString("dd/MM/yyyy"), FechaHasta.ToString("dd/MM/yyyy"), SelectedTipo.Valor, SelectedEstado.Valor, TokenSource);
                if (SolicitudAutorizarDataCollection is null || SolicitudAutorizarDataCollection.Count == 0)
                    NoHayDatos = true;
                else
                {
                    if (SolicitudAutorizarDataCollection.Count == 1 && !string.IsNullOrWhiteSpace(SolicitudAutorizarDataCollection[0].Mensaje))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", SolicitudAutorizarDataCollection[0].Mensaje.Replace("KO-", ""), "Aceptar");
                        SolicitudAutorizarDataCollection.Clear();
                        NoHayDatos = true;
                        return;
                    }
                    NoHayDatos = false;
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The generator exposes this method as SelectedEmpresaChangedCommand. It reloads the
        /// centres for the newly selected company and does nothing while a load holds IsBusy.
        /// </summary>
        [RelayCommand]
        async void SelectedEmpresaChanged()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                CentrosCollection.Clear();
                CentrosCollection = await DataSolicitud.GetCentrosConPermiso(App.miMainPage.SettingsService.Usuario, App.miMainPage.SettingsService.CodigoCandidato.ToString(), App.miMainPage.SettingsService.Empresa.ToString(), "SOL", SelectedEmpresa.Codigo);
                // A centre chosen before the change stays selected, and only a null selection
                // takes the first centre.
                if (CentrosCollection.Count > 0 && SelectedCentro is null)
                    SelectedCentro = CentrosCollection[0];
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
