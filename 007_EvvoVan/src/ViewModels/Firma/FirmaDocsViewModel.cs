using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Page = Microsoft.Maui.Controls.Page;

namespace EvvoVan.ViewModels.Firma
{
    public partial class FirmaDocsViewModel : ViewModelBase
    {
        #region PROPERTIES

        /// <summary>
        /// The constructor creates these data services; _dataRedirect is only created when the
        /// signing method is "3", and EnviarPIN depends on it.
        /// </summary>
        IDataFirma _dataFirma;
        IDataMisDatos _dataMisDatos;
        IDataRedirect _dataRedirect;
        /// <summary>
        /// Cached result of the advanced-signature query; CargaDatos fetches it once per instance,
        /// using bBusquedaFirmaAvanzadaRealizada as the guard.
        /// </summary>
        bool bFirmaAvanzada = false;
        /// <summary>
        /// Holds AsistenteActivo as "True" or "False", captured on the first CargaDatos; empty
        /// means not yet captured. Later loads use it to switch the assistant back on in the
        /// pending scope.
        /// </summary>
        private string _sAsistenteFirmaActivadoOriginalmente = "";
        /// <summary>
        /// Date filters as text; an empty string means the default bound: 1900-01-01 for the start,
        /// three months from now for the end.
        /// </summary>
        [ObservableProperty] public string selectedFechaDesde;
        [ObservableProperty] public string selectedFechaHasta;
        [ObservableProperty] public DateTime selectedDateHoyDesde = DateTime.Now;
        [ObservableProperty] public DateTime selectedDateHoyHasta = DateTime.Now;
        [ObservableProperty] public string selectedAmbito;
        /// <summary>
        /// Base64 content of the combined PDF from ObtenerDocumento. Empty means not fetched yet.
        /// CargaDatos resets it, so VerDocumento and Descargar fetch it again after a reload.
        /// </summary>
        [ObservableProperty] public string archivo = "";
        [ObservableProperty] public bool permiteSeleccion;
        [ObservableProperty] public string textoFiltro = "";
        [ObservableProperty] public AsistenteFirma asistenteDeFirma = new AsistenteFirma();
        [ObservableProperty] public bool asistenteActivo;
        [ObservableProperty] public bool mostrarAvisoPendienteFirma;
        [ObservableProperty] public bool mostrarAvisoCursosPreventor;
        [ObservableProperty] public bool mostrarAviso;
        [ObservableProperty] public bool mostrarVentanaReconocimientoMedico;
        [ObservableProperty] public bool mostrarAceptoRechazoPopUp;
        /// <summary>
        /// Read from settings in the constructor; the value "3" turns on multiple selection and the
        /// batch signing path.
        /// </summary>
        public string sMetodoFirma;
        public bool bBusquedaFirmaAvanzadaRealizada = false;
        /// <summary>
        /// Fetched once from the web config. "S", in any case, makes CargaDatos set SelectedIndex
        /// to 0; any other value leaves SelectedIndex unchanged.
        /// </summary>
        public string sRenunciaPorDefecto = "";
        /// <summary>
        /// Progress text for the busy overlay; the finally blocks reset it to "Un segundo...".
        /// </summary>
        [ObservableProperty] public string textoCargando = "Un segundo...";
        [ObservableProperty] public bool selectedAcepto = false;
        [ObservableProperty] public bool selectedRechazo = false;
        /// <summary>
        /// Reason given when all documents are rejected; ValidateObservaciones sets its IsValid and
        /// Error.
        /// </summary>
        [ObservableProperty] public ValidatableObject<string> motivoRechazo = new ValidatableObject<string>();
        [ObservableProperty] public bool noHayDatos = false;
        [ObservableProperty] public bool isBusyInicial = false;
        [ObservableProperty] public int selectedIndex = -1;
        /// <summary>
        /// AbrirRelacionDocumentos compares this text with "SELECCIÓN DESACTIVADA". When it
        /// matches, a tap opens the document even under method "3" instead of toggling selection.
        /// </summary>
        [ObservableProperty] public string textoSeleccionActivadaDesactivada = "SELECCIÓN ACTIVADA";
        [ObservableProperty] public ObservableCollection<FirmaDocumento> firmaDocumentosDataCollection = new ObservableCollection<FirmaDocumento>();
        [ObservableProperty] public ObservableCollection<string> ambitosDataCollection = new ObservableCollection<string>();
        /// <summary>
        /// Callback run at the end of every load that reaches the end of the try block; it must be
        /// assigned before CargaDatos runs.
        /// </summary>
        public Action ActualizaSeleccionMultiple;
        FuncionesGlobales fg = new FuncionesGlobales();
        RecMedicoViewModel _recMedicoViewModel;
        ActFirmaDocsViewModel _actFirmaDocsViewModel;
        /// <summary>
        /// Shipments from the current Firmar run that passed the per-shipment check. It is cleared
        /// at the start of each Firmar and shrinks in GuardarEstadoRecMed.
        /// </summary>
        private List<FirmaDocumento> listDocumentosPermitidos = new List<FirmaDocumento>();
        #endregion

        #region INIT
        /// <summary>
        /// Builds the data services and the three scopes in a fixed order. Later code compares
        /// SelectedAmbito with AmbitosDataCollection[1], so index 1 must stay "Pendientes de
        /// Firma", which is also the initial scope.
        /// </summary>
        public FirmaDocsViewModel()
        {
            try
            {
                _dataFirma = new DataFirma();
                _dataMisDatos = new DataMisDatos();
                _recMedicoViewModel = new RecMedicoViewModel(_dataFirma);
                AmbitosDataCollection.Add("Todos");
                AmbitosDataCollection.Add("Pendientes de Firma");
                AmbitosDataCollection.Add("Firmados");
                SelectedAmbito = AmbitosDataCollection[1];
                SelectedFechaDesde = "";
                SelectedFechaHasta = "";
                TextoFiltro = "Filtro activado: " + SelectedAmbito;
                this.sMetodoFirma = App.miMainPage.SettingsService.MetodoFirma;
                // Only method "3" allows selection, and only then are the redirect service and the
                // per-shipment checker created.
                if (this.sMetodoFirma == "3")
                {
                    this.PermiteSeleccion = true;
                    _dataRedirect = new DataRedirect();
                    _actFirmaDocsViewModel = new ActFirmaDocsViewModel(_dataFirma, _dataRedirect, _dataMisDatos);
                }
            }
            catch (Exception EX)
            {
            }
        }

        /// <summary>
        /// Loads the list for the current scope and date range. On the first load with no redirect,
        /// a single result is opened directly. bEsRecargaAlVolver true skips that auto-open and the
        /// notices; Filtrar and the cancel paths pass true. Returns at once if another command is
        /// busy.
        /// </summary>
        public async void CargaDatos(bool bEsRecargaAlVolver = false)
        {
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            // Default range: everything from 1900-01-01 up to three months ahead of now.
            var dFechaDesde = new DateTime(1900, 1, 1);
            var dFechaHasta = DateTime.Now.AddMonths(3);
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                IsBusyInicial = true;
                Archivo = "";
                //Comprueba si el trabajador está asociado a un asistente de firma, si no lo está se oculta el switch de renuncia en los documentos pendientes de firma
                AsistenteDeFirma = App.miMainPage.SettingsService.AsistenteFirma;
                if (AsistenteDeFirma != null)
                {
                    AsistenteActivo = App.miMainPage.SettingsService.AsistenteFirma.Activo;
                }
                else
                {
                    AsistenteActivo = false;
                }

                // Captured only once, so the later switch-offs for an empty pending scope do not
                // overwrite the worker's original assistant state.
                if (this._sAsistenteFirmaActivadoOriginalmente == "")
                {
                    this._sAsistenteFirmaActivadoOriginalmente = AsistenteActivo.ToString();
                }

                //Se comprueba si el parámetro RenuncioPorDefecto está activo o no para saber si por defecto el switch se deja activo o no en Pendiente de firma
                if(this.sRenunciaPorDefecto == "")
                {
                    sRenunciaPorDefecto = await fg.GetParamWebConfig(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, "APPSETTINGS", "RenuncioPorDefecto");
                }
                // ToUpper makes "s" count too. SelectedIndex 0 is the default switch position for
                // renouncing in the pending list.
                if (sRenunciaPorDefecto.ToUpper() == "S")
                {
                    SelectedIndex = 0;
                }
                // The advanced-signature query runs only on the first load; later reloads reuse
                // bFirmaAvanzada.
                if (!bBusquedaFirmaAvanzadaRealizada)
                {
                    bFirmaAvanzada = await _dataMisDatos.GetTrabajadorConFirmaDigitalAvanzada(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);
                    bBusquedaFirmaAvanzadaRealizada = true;
                }
                if (bFirmaAvanzada)
                {
                    // A worker with advanced signature but no PFX is sent to the new-certificate
                    // page with OBLIGATORIO set to "SEMI". The list is not loaded; the finally
                    // block still clears the busy flags.
                    bool bFirmaAvanzadaRealizada = await _dataMisDatos.GetTienePFX(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador);
                    if (!bFirmaAvanzadaRealizada)
                    {
                        routeParameters.Add("OBLIGATORIO", "SEMI");
                        MainThread.InvokeOnMainThreadAsync(async () =>
                       {
                           await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageNuevoCertificado.PageRoute, routeParameters, true, true);
                       });
                        return;
                    }
                }
                // DateTime.Parse uses the current culture. Text that does not parse throws before
                // Clear, so the catch ends the load with the old list still shown.
                if (SelectedFechaDesde != "")
                {
                    dFechaDesde = DateTime.Parse(SelectedFechaDesde);
                }
                if (SelectedFechaHasta != "")
                {
                    dFechaHasta = DateTime.Parse(SelectedFechaHasta);
                }
                FirmaDocumentosDataCollection.Clear();
                // Replacing the collection reference, and not just its items, raises the property
                // change so bound views pick up the new instance.
                FirmaDocumentosDataCollection = await _dataFirma.GetFirmaDocs(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador, dFechaDesde, dFechaHasta, SelectedAmbito);
                // The result counts as empty when it is null, has no rows, or its first row
                // carries a non-empty Mensaje, which the service returns in place of data.
                if (FirmaDocumentosDataCollection == null || FirmaDocumentosDataCollection.Count == 0 || (FirmaDocumentosDataCollection[0].Mensaje != "" && FirmaDocumentosDataCollection[0].Mensaje != null))
                {
                    NoHayDatos = true;
                    if (SelectedAmbito == AmbitosDataCollection[1])
                    {
                        App.miMainPage.SettingsService.HayDocumentosPendientesFirma = false;
                    }
                }
                else
                {
                    NoHayDatos = false;
                    // IsBusy is cleared here because AbrirRelacionDocumentos returns immediately
                    // while IsBusy is set.
                    IsBusy = false;
                    // Auto-open happens only on the first load, with exactly one document, outside
                    // method "3". Example: one pending contract at startup goes straight to its
                    // detail page.
                    if (!bEsRecargaAlVolver && FirmaDocumentosDataCollection.Count == 1 && this.sMetodoFirma != "3")
                    {
                        AbrirRelacionDocumentos(FirmaDocumentosDataCollection[0]);
                    }
                    else if(!bEsRecargaAlVolver && (this.AsistenteDeFirma == null || !this.AsistenteDeFirma.Activo))
                    {
                        this.MostrarAvisoPendienteFirma = FirmaDocumentosDataCollection[0].MostrarAvisoDocsPendFirma;
                        this.MostrarAvisoCursosPreventor = FirmaDocumentosDataCollection[0].MostrarAvisoPreventorPendFirma;
                        if(this.MostrarAvisoPendienteFirma || this.MostrarAvisoCursosPreventor)
                        {
                            this.MostrarAviso = true;
                        }
                    }
                }
                // An empty pending list switches the assistant off. The settings object is
                // assigned back so the settings setter receives the change. Obligatorio and
                // HayDocumentosPendientesFirma are also cleared.
                if (SelectedAmbito == AmbitosDataCollection[1] && NoHayDatos)
                {
                    if (App.miMainPage.SettingsService.AsistenteFirma != null)
                    {
                        var m = App.miMainPage.SettingsService.AsistenteFirma;
                        m.Activo = false;
                        App.miMainPage.SettingsService.AsistenteFirma = m;
                    }
                    App.miMainPage.SettingsService.Obligatorio = false;
                    AsistenteActivo = false;
                    App.miMainPage.SettingsService.HayDocumentosPendientesFirma = false;
                }
                else if(SelectedAmbito == AmbitosDataCollection[1] && !NoHayDatos)
                {
                    // Example: the first load captures "True"; an empty pending load turns the
                    // assistant off; a later pending load with documents switches it back on here.
                    if (App.miMainPage.SettingsService.AsistenteFirma != null)
                    {
                        //Si en la consulta general el switch estaba activo
                        if (this._sAsistenteFirmaActivadoOriginalmente == "True") 
                        {
                            var m = App.miMainPage.SettingsService.AsistenteFirma;
                            m.Activo = true;
                            App.miMainPage.SettingsService.AsistenteFirma = m;
                            AsistenteActivo = true;
                        }
                    }
                    App.miMainPage.SettingsService.HayDocumentosPendientesFirma = true;
                }
                // Runs after every completed load so the view can refresh its multiple-selection
                // state.
                this.ActualizaSeleccionMultiple();
            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
                IsBusyInicial = false;
            }
        }

        #endregion

        #region COMMAND

        /// <summary>
        /// Reloads with the current filters, passing true so no document auto-opens and no notices
        /// appear.
        /// </summary>
        [RelayCommand]
        public void Filtrar()
        {
            try
            {
                this.CargaDatos(true);
            }
            catch (Exception ex)
            {

            }
        }

        [RelayCommand]
        void ValidateObservaciones()
        {
            try
            {
                //Expression validation
                this.MotivoRechazo.IsValid = true;
                this.MotivoRechazo.Error = "";
                if (!this.SelectedAcepto && string.IsNullOrWhiteSpace(this.MotivoRechazo.Value))
                {
                    this.MotivoRechazo.IsValid = false;
                    this.MotivoRechazo.Error = "Indica la causa por la cual rechazas todos los documentos, de todos los envíos";
                }
            }
            catch (Exception ex)
            {

            }
        }

        [RelayCommand]
        public async void AbrirRelacionDocumentos(FirmaDocumento firmaDocumento)
        {
            FirmaDocumentoRecMedico recMedico;
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                if (this.sMetodoFirma != "3" || (this.sMetodoFirma == "3" && this.TextoSeleccionActivadaDesactivada == "SELECCIÓN DESACTIVADA"))
                {
                    // The medical state is fetched before navigating, because it decides which
                    // page opens.
                    recMedico = await _dataFirma.PostObtieneRecMed(App.miMainPage.SettingsService.BBDD.ToString(), firmaDocumento);
                    if (recMedico == null)
                    {
                        MainThread.InvokeOnMainThreadAsync(async () =>
                       {
                           await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido recuperar información sobre el envío, inténtalo de nuevo más tarde ", "Ok");
                       });
                        return;
                    }
                    else if (recMedico.Mensaje != null && recMedico.Mensaje.Contains("KO"))
                    {
                        MainThread.InvokeOnMainThreadAsync(async () =>
                       {
                           await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido recuperar información sobre el reconocimiento médico: " + recMedico.Mensaje.Split('-')[1], "Ok");
                       });
                        return;
                    }
                    // With no medical window needed, the page receives the FirmaDocumento itself.
                    // Otherwise the medical page receives the whole FirmaDocumentoRecMedico
                    // wrapping it.
                    if (!recMedico.MostrarVentanaRecMedico)
                    {
                        recMedico.FirmaDoc = firmaDocumento;
                        recMedico.FirmaDoc.TieneFirmaAvanzada = this.bFirmaAvanzada;
                        routeParameters.Add("SELECCIONADO", recMedico.FirmaDoc);
                        // IsBusy is cleared before queuing navigation so the page that follows can
                        // run commands; the finally block clears it again.
                        IsBusy = false;
                        MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActFirmaDocs.PageRoute, routeParameters, true);
                        });
                        return;
                    }
                    recMedico.FirmaDoc = firmaDocumento;
                    recMedico.FirmaDoc.TieneFirmaAvanzada = this.bFirmaAvanzada;
                    routeParameters.Add("SELECCIONADO", recMedico);
                    IsBusy = false;
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageRecMedico.PageRoute, routeParameters, true);
                    });
                    return;
                }
                // Toggles the flag on the item in the bound collection so the row's selected state
                // updates in place.
                int indexOf = this.FirmaDocumentosDataCollection.IndexOf(firmaDocumento);
                this.FirmaDocumentosDataCollection[indexOf].Seleccionado = !this.FirmaDocumentosDataCollection[indexOf].Seleccionado;
            }
            catch (Exception EX)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        public async void Firmar()
        {
            List<FirmaDocumento> listDocumentosSeleccionados = new List<FirmaDocumento>();
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                this.MostrarAceptoRechazoPopUp = false;
                this.MostrarVentanaReconocimientoMedico = false;
                this.SelectedAcepto = false;
                this.SelectedRechazo = false;
                // Clearing here keeps shipments from an earlier run out of this run.
                this.listDocumentosPermitidos.Clear();

                listDocumentosSeleccionados = this.FirmaDocumentosDataCollection.Where(h => h.Seleccionado == true).ToList();
                if (listDocumentosSeleccionados.Count == 0)
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "¡Selecciona al menos un documento!", "Ok");
                    return;
                }
                foreach (FirmaDocumento envio in listDocumentosSeleccionados)
                {
                    // One shared checker instance is reused: each shipment is set on it, then
                    // CargaDatos(true) reports whether signing is allowed. The awaits run one at a
                    // time, so checks never overlap.
                    this._actFirmaDocsViewModel.SelectedFirmaDocumento = envio;
                    if (await this._actFirmaDocsViewModel.CargaDatos(true))
                    {
                        this.listDocumentosPermitidos.Add(envio);
                    }
                }
                if(this.listDocumentosPermitidos.Count == 0)
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se permiten firmar los documentos seleccionados. Pulsa sobre cada uno para ver el motivo", "Ok");
                    return;
                }
                // The first allowed shipment that needs the medical window stops the loop and
                // shows it. GuardarEstadoRecMed then resumes the flow for all allowed shipments.
                foreach (FirmaDocumento envio in this.listDocumentosPermitidos)
                {
                    FirmaDocumentoRecMedico recMedico = await _dataFirma.PostObtieneRecMed(App.miMainPage.SettingsService.BBDD.ToString(), envio);
                    if (recMedico == null)
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido recuperar información sobre el envío, inténtalo de nuevo más tarde ", "Ok");
                        return;
                    }
                    else if (recMedico.Mensaje != null && recMedico.Mensaje.Contains("KO"))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido recuperar información sobre el reconocimiento médico: " + recMedico.Mensaje.Split('-')[1], "Ok");
                        return;
                    }
                    if (recMedico.MostrarVentanaRecMedico)
                    {
                        this.MostrarVentanaReconocimientoMedico = true;
                        return;
                    }
                }
                // When the setting says documents are viewed first, the popup collects an explicit
                // accept or reject. Otherwise the argument below is true, which sets
                // SelectedAcepto and accepts everything.
                if (App.miMainPage.SettingsService.MetodoFirma3Visualizando)
                {
                    this.MostrarAceptoRechazoPopUp = true;
                    return;
                }
                if (await VisualizarAceptarRechazarTodosDocumentos(!App.miMainPage.SettingsService.MetodoFirma3Visualizando))
                {
                    await EnviarPIN();
                }
            }
            catch (Exception EX)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        public async void GuardarEstadoRecMed()
        {
            List<FirmaDocumento> listDocumentosSeleccionados = new List<FirmaDocumento>();
            int iContador = 1;
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                listDocumentosSeleccionados = this.listDocumentosPermitidos.Where(h => h.Seleccionado == true).ToList();
                foreach (FirmaDocumento envio in listDocumentosSeleccionados)
                {
                    // Progress text, for example "Guardando estado reconocimiento médico: 2/3" for
                    // the second of three shipments.
                    this.TextoCargando = "Guardando estado reconocimiento médico: " + iContador.ToString() + "/" + listDocumentosSeleccionados.Count.ToString();
                    FirmaDocumentoRecMedico recMedico = await _dataFirma.PostObtieneRecMed(App.miMainPage.SettingsService.BBDD.ToString(), envio);
                    if (recMedico == null)
                    {
                        IsBusy = false;
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido recuperar información sobre el envío, inténtalo de nuevo más tarde ", "Ok");
                        return;
                    }
                    else if (recMedico.Mensaje != null && recMedico.Mensaje.Contains("KO"))
                    {
                        IsBusy = false;
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido recuperar información sobre el reconocimiento médico: " + recMedico.Mensaje.Split('-')[1], "Ok");
                        return;
                    }
                    if (recMedico.MostrarVentanaRecMedico)
                    {
                        // Sends both choice flags, the user and the device IP for this shipment's
                        // medical document.
                        string sResultado = await _dataFirma.PostEstableceRecMed(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, recMedico.IdDoc, SelectedAcepto, SelectedRechazo, App.miMainPage.SettingsService.Usuario, await fg.GetIP());
                        if (!string.IsNullOrEmpty(sResultado) && sResultado.Contains("KO"))
                        {
                            IsBusy = false;
                            await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido aceptar/rechazar el reconocimiento médico: " + sResultado.Replace("KO-", ""), "Aceptar");
                            return;
                        }
                        else if (sResultado.Contains("NOREDIRECT")) // si el envío que estaba eligiendo, se ha firmado todos los documentos con el asistente de firma
                        {
                            // Removal is safe during the loop, which iterates
                            // listDocumentosSeleccionados, a separate list built with ToList.
                            this.listDocumentosPermitidos.Remove(envio);
                        }
                    }
                    iContador = iContador + 1;
                }
                if (this.listDocumentosPermitidos.Count() == 0) // Todos los contratos eran de rechazo médico y por lo tanto se han rechazado DOCS Pendientes de Firma desde Reconocimiento Médico
                {
                    this.MostrarVentanaReconocimientoMedico = false;
                    IsBusy = false;
                    await App.miMainPage.DisplayAlert("¡Proceso de firma cancelado!", "Se ha rechazado el reconocimiento médico en contratos en los que era obligatorio", "Ok");
                    // Reloads so the list matches the server after the rejections.
                    CargaDatos(true);
                    return;
                }
                this.MostrarVentanaReconocimientoMedico = false;
                // Same branching as at the end of Firmar: show the popup, or accept everything and
                // send the PIN.
                if (App.miMainPage.SettingsService.MetodoFirma3Visualizando)
                {
                    this.MostrarAceptoRechazoPopUp = true;
                }
                else if (await VisualizarAceptarRechazarTodosDocumentos(!App.miMainPage.SettingsService.MetodoFirma3Visualizando))
                {
                    await EnviarPIN();
                }
                IsBusy = false;
            }
            catch (Exception EX)
            {
                IsBusy = false;
                return;
            }
            finally
            {
                this.TextoCargando = "Un segundo...";
            }
        }

        [RelayCommand]
        public void CancelarEstadoRecMed()
        {
            try
            {
                this.MostrarVentanaReconocimientoMedico = false;
                this.CargaDatos(true);
            }
            catch (Exception EX)
            {

            }
        }

        [RelayCommand]
        public async void GuardarAceptarRechazarTodos()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                if (!this.SelectedAcepto && !this.SelectedRechazo)
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "Debes indicar si aceptas o rechazas todos los documentos, después de visualizar los documentos", "Aceptar");
                    return;
                }
                if (this.SelectedRechazo)
                {
                    this.ValidateObservaciones();
                    if (!MotivoRechazo.IsValid)
                    {
                        return;
                    }
                }
                this.MostrarAceptoRechazoPopUp = false;
                // No argument is passed, so SelectedAcepto as chosen in the popup decides between
                // "A" and "R".
                if (await VisualizarAceptarRechazarTodosDocumentos())
                {
                    if (this.SelectedRechazo)
                    {
                        IsBusy = false;
                        CargaDatos(true);
                        return;
                    }
                    else
                    {
                        await EnviarPIN();
                    }
                }
                // The reason is cleared only when this line is reached; the early returns above
                // keep what was typed.
                this.MotivoRechazo.Value = "";
            }
            catch (Exception EX)
            {

            }
            finally
            {
                IsBusy = false;
                this.TextoCargando = "Un segundo...";
            }
        }

        /// <summary>
        /// Posts "A" with an empty reason, or "R" with MotivoRechazo, for each allowed shipment in
        /// order. It stops at the first result containing "KO-" and returns false; earlier
        /// shipments stay updated. Returns true when all succeed, including when the list is empty.
        /// </summary>
        private async Task<bool> VisualizarAceptarRechazarTodosDocumentos(bool bAceptarPorDefecto = false)
        {
            FuncionesGlobales fg = new FuncionesGlobales();
            int iContador = 1;
            try
            {
                if (bAceptarPorDefecto)
                {
                    this.SelectedAcepto = true;
                }
                foreach (FirmaDocumento envio in this.listDocumentosPermitidos)
                {
                    if (bAceptarPorDefecto)
                    {
                        // Example with three shipments in default-accept mode: "Preparando
                        // documentos: 1/3", then 2/3, then 3/3.
                        this.TextoCargando = "Preparando documentos: " + iContador.ToString() + "/" + this.listDocumentosPermitidos.Count.ToString();
                    }
                    else
                    {
                        this.TextoCargando = "Aceptando documentos: " + iContador.ToString() + "/" + this.listDocumentosPermitidos.Count.ToString();
                    }
                    string sResultado;
                    int iEmpresa = envio.Empresa;
                    int iCentro = envio.Centro;
                    // For Accion "1000", the company and centre come from the string fields
                    // RdEmpresa and RdCentro instead of Empresa and Centro.
                    if (envio.Accion == "1000")
                    {
                        iEmpresa = int.Parse(envio.RdEmpresa);
                        iCentro = int.Parse(envio.RdCentro);
                    }
                    if (this.SelectedAcepto)
                    {
                        sResultado = await _dataFirma.PostEstableceTodosAceptadosRechazados(App.miMainPage.SettingsService.BBDD.ToString(), iEmpresa, iCentro, envio.Contrato, envio.Accion, envio.IdDoc,
                                                                                            envio.NumImagen.ToString(), envio.Contador, envio.Entidad, envio.TipoEntidad, "A", "", App.miMainPage.SettingsService.Usuario, envio.TipoDocumento,
                                                                                            await fg.GetIP(), envio.FechaVenciRecMedico, App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Trabajador);
                    }
                    else
                    {
                        sResultado = await _dataFirma.PostEstableceTodosAceptadosRechazados(App.miMainPage.SettingsService.BBDD.ToString(), iEmpresa, iCentro, envio.Contrato, envio.Accion, envio.IdDoc,
                                                                                            envio.NumImagen.ToString(), envio.Contador, envio.Entidad, envio.TipoEntidad, "R", this.MotivoRechazo.Value, App.miMainPage.SettingsService.Usuario, envio.TipoDocumento,
                                                                                            await fg.GetIP(), envio.FechaVenciRecMedico, App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Trabajador);
                    }
                    if (sResultado.Contains("KO-"))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido actualizar el estado del documento: " + sResultado.Replace("KO-", ""), "Aceptar");
                        return false;
                    }
                    iContador = iContador + 1;
                }
                return true;
            }
            catch (Exception EX)
            {
                return false;
            }
        }

        /// <summary>
        /// Asks the redirect service to generate and send a PIN for the allowed shipments, then
        /// opens the PIN confirmation page with those shipments. The page is not opened when the
        /// service returns an error.
        /// </summary>
        private async Task EnviarPIN()
        {
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            try
            {
                string sResultado = await _dataRedirect.GenerarEnviarPINConListaEnvios(App.miMainPage.SettingsService.BBDD.ToString(), "FIRMADOCS", App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Usuario, await fg.GetIP(), this.listDocumentosPermitidos);
                // A result starting with "KOK" is shown as information and the flow continues. Any
                // other result except "OK" is shown as a warning and stops here; both messages use
                // the text after the first dash.
                if (sResultado.StartsWith("KOK"))
                {
                    await App.miMainPage.DisplayAlert("Información", sResultado.Split('-')[1], "Ok");
                }
                else if (sResultado != "OK")
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", sResultado.Split('-')[1], "Ok");
                    return;
                }
                // This local query shadows the cached field, so the flag sent to the next page is
                // fetched fresh.
                bool bFirmaAvanzada = await _dataMisDatos.GetTrabajadorConFirmaDigitalAvanzada(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);

                // The confirmation page gets the whole allowed list under FIRMADOCS; SELECCIONADO
                // and FIRMADOCSREL are null in this batch path. The flags are passed as "S" or
                // "N".
                routeParameters.Clear();
                routeParameters.Add("SELECCIONADO", null);
                routeParameters.Add("TIPODOCUMENTO", "FIRMADOCS");
                routeParameters.Add("FIRMAAVANZADA", bFirmaAvanzada ? "S" : "N");
                routeParameters.Add("EMAILSMS", App.miMainPage.SettingsService.UsaEnvioPINFirmaViaEmail ? "S" : "N");
                routeParameters.Add("FIRMADOCS", this.listDocumentosPermitidos);
                routeParameters.Add("FIRMADOCSREL", null);

                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageConfirmaPIN.PageRoute, routeParameters, true);
            }
            catch (Exception ex)
            {

            }
        }

        [RelayCommand]
        public async void CancelarAceptarRechazarTodos()
        {
            try
            {
                this.MostrarAceptoRechazoPopUp = false;
                CargaDatos(true);
            }
            catch (Exception ex)
            {

            }
        }

        [RelayCommand]
        public async void VerDocumento()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (Archivo == "")
                {
                    bool bObtenido = await ObtenerDocumento(false);
                    if (!bObtenido)
                        return;
                }
                string docName = "Documentos_para_firma.pdf";
                string filePath = Path.Combine(FileSystem.Current.CacheDirectory, docName);
                // The same file name is reused, so each view overwrites the previous copy.
                File.WriteAllBytes(filePath, Convert.FromBase64String(Archivo));
                // On iOS tablets a small non-zero source rectangle is given for presenting the
                // viewer; other devices use Rect.Zero.
                await Launcher.OpenAsync(
                    new OpenFileRequest
                    {
                        Title = docName,
                        File = new ReadOnlyFile(filePath),
                        PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                            ? new Microsoft.Maui.Graphics.Rect(0, 20, 0, 0)
                            : Microsoft.Maui.Graphics.Rect.Zero
                    });
            }
            catch (Exception EX)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds one entry per allowed shipment, with Empresa and Centro kept and RdEmpresa and
        /// RdCentro resolved. Example: Accion "1000" with RdEmpresa "12" gives RdEmpresa 12 while
        /// Empresa keeps envio.Empresa. Any result without "KO-" is taken as Base64 content and
        /// stored in Archivo.
        /// </summary>
        private async Task<bool> ObtenerDocumento(bool bEsDescargar = false)
        {
            try
            {
                if (!bEsDescargar)
                {
                    this.TextoCargando = "Obteniendo documento...";
                }
                else
                {
                    this.TextoCargando = "Descargando documento...";
                }
                List<FirmaDocumentoTodosVisualizados> listEnviosVisualizar = new List<FirmaDocumentoTodosVisualizados>();
                foreach (FirmaDocumento envio in this.listDocumentosPermitidos)
                {
                    int iEmpresa = envio.Empresa;
                    int iCentro = envio.Centro;
                    if (envio.Accion == "1000")
                    {
                        iEmpresa = int.Parse(envio.RdEmpresa);
                        iCentro = int.Parse(envio.RdCentro);
                    }
                    listEnviosVisualizar.Add(new FirmaDocumentoTodosVisualizados {Accion = envio.Accion,
                                                                                  BBDD = App.miMainPage.SettingsService.BBDD.ToString(),
                                                                                  Centro = envio.Centro,
                                                                                  Contador = envio.Contador,
                                                                                  Contrato = envio.Contrato,
                                                                                  Empresa = envio.Empresa,
                                                                                  Entidad = envio.Entidad, 
                                                                                  RdEmpresa = iEmpresa,
                                                                                  RdCentro = iCentro,
                                                                                  TipoDocumento = envio.TipoDocumento,
                                                                                  TipoEntidad = envio.TipoEntidad});
                }
                string sretorno = await _dataFirma.PostEstableceTodosEnviosVisualizados(App.miMainPage.SettingsService.Trabajador, listEnviosVisualizar);

                if (sretorno.Contains("KO-"))
                {
                    // bEsDescargar only changes the wording of the progress text and of the error
                    // alert.
                    if (!bEsDescargar)
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido obtener el documento a visualizar: " + sretorno.Replace("KO-", ""), "Aceptar");
                    }
                    else
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido obtener el documento a descargar: " + sretorno.Replace("KO-", ""), "Aceptar");
                    }
                    return false;
                }
                Archivo = sretorno;
                return true;
            }
            catch (Exception EX)
            {
                return false;
            }
            finally
            {
                this.TextoCargando = "Un segundo...";
            }
        }

        [RelayCommand]
        public async void Descargar()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (Archivo == "")
                {
                    bool bObtenido = await ObtenerDocumento(true);
                    if (!bObtenido)
                        return;
                }
                // The stream wraps the decoded bytes and is disposed when the method leaves the
                // try block.
                using var stream = new MemoryStream(Convert.FromBase64String(Archivo));
                if ((await FileSaver.Default.SaveAsync("Documentos_para_firma.pdf", stream)).IsSuccessful)
                {
                    await Toast.Make("¡Documento guardado correctamente!", CommunityToolkit.Maui.Core.ToastDuration.Short,14).Show();
                }
            }
            catch (Exception EX)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
