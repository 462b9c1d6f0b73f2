/*
 * Backs a page that lists a worker's presence records, lets the worker open each one or all of
 * them as a PDF, and sends the marked ones on to PIN confirmation for validation. CargaDatos fills
 * PresenciaDataCollection from IDataPresencias, using the company and worker held in the app's
 * settings service, and then sets the visibility flags the view binds to. Opening a record
 * registers the view on the server and downloads its PDF. Opening all records requests one
 * combined PDF instead. In both cases the file is written to the cache directory, opened with the
 * platform launcher, and the list is reloaded so the changed Visualizado state can update which
 * buttons show. Validation first asks the server to generate and send a PIN for the marked
 * records, and only then navigates to the PIN confirmation page, passing the records and the
 * signature options as route parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

namespace EvvoVan.ViewModels.RegistroHoras
{
    public partial class PresValidacionPresenciasViewModel : ViewModelBase
    {
        #region Privados
        /// <summary>
        /// Supplies the presence list, registers that a record was viewed, builds the combined PDF
        /// and generates the signing PIN.
        /// </summary>
        private IDataPresencias DataPresencias;
        /// <summary>
        /// Used here only to ask whether the worker signs with advanced digital signature before
        /// navigating to PIN confirmation.
        /// </summary>
        private IDataMisDatos DataMisDatos;
        #endregion Privados

        #region Observables

        /// <summary>
        /// CargaDatos replaces the whole instance with the service result, and the code allows that
        /// result to be null.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<Presencia> presenciaDataCollection;

        /// <summary>
        /// Set when the load returns no rows or when the first row carries a KO message.
        /// </summary>
        [ObservableProperty]
        public bool noHayDatos;

        [ObservableProperty]
        public DateTime fechaDesde;

        [ObservableProperty]
        public DateTime fechaHasta;

        /// <summary>
        /// True requests pending records only (flag 1) and false requests all records (flag 0). It
        /// also gates the PIN button and the clearing of the pending flag in settings.
        /// </summary>
        [ObservableProperty]
        public bool mostrarPendientes;

        /// <summary>
        /// Keeps CargaDatos from overlapping itself. It is separate from the IsBusy flag that the
        /// commands use.
        /// </summary>
        [ObservableProperty]
        public bool isBusyInicial;

        /// <summary>
        /// Shown whenever a non-error list has at least one row.
        /// </summary>
        [ObservableProperty]
        public bool esVisibleVisualizarTodos;

        /// <summary>
        /// Shown only when pending records are listed and every one of them has been viewed.
        /// </summary>
        [ObservableProperty]
        public bool esVisibleEnviarOTP;

        /// <summary>
        /// Header with the company and worker names. It stays hidden when the company in settings
        /// is 0.
        /// </summary>
        [ObservableProperty]
        public bool esVisibleCabecera;

        /// <summary>
        /// Taken from the first returned row.
        /// </summary>
        [ObservableProperty]
        public string nombreEmpresa;

        [ObservableProperty]
        public string nombreTrabajador;

        #endregion Observables 

        #region Commands
        /// <summary>
        /// Receives the tapped Presencia as its command parameter.
        /// </summary>
        public Command AbrirPresenciaCommand { get; set; }
        public Command AbrirTodosCommand { get; set; }
        public Command ValidarSeleccionados { get; set; }
        #endregion Commands
        /// <summary>
        /// Only sets up services, dates and commands, so the page must call CargaDatos to get any
        /// rows. An exception during setup is caught and leaves the instance partly set up.
        /// </summary>
        public PresValidacionPresenciasViewModel(IDataPresencias dataPresencias, IDataMisDatos dataMisDatos)
        {
            try
            {
                DataPresencias = dataPresencias;
                DataMisDatos = dataMisDatos;

                PresenciaDataCollection = new ObservableCollection<Presencia>();

                // Establecemos las fechas por defecto, se queda todo el historico
                FechaDesde = new System.DateTime(1990, 1, 1);
                FechaHasta = System.DateTime.Now;
                this.AbrirPresenciaCommand = new Command<Presencia>(ExecuteAbrirPresenciaCommand);
                this.AbrirTodosCommand = new Command(ExecuteAbrirTodosCommand);
                this.ValidarSeleccionados = new Command(ExecuteValidarSeleccionadosCommand);

                // The page starts on the pending-records view.
                this.MostrarPendientes = true;
            }
            catch (Exception ex)
            { }
        }

        #region Metodos Publicos
        /// <summary>
        /// Because it is async void, callers cannot await it. A call made while a load is running
        /// returns at once, and IsBusyInicial is reset in finally on every path. Example: with
        /// MostrarPendientes false, pendientes becomes 0 and every record between FechaDesde and
        /// FechaHasta is requested.
        /// </summary>
        public async void CargaDatos()
        {
            var pendientes = 1;
            if (IsBusyInicial)
                return;
            try
            {
                IsBusyInicial = true;

                // Clearing first removes the old rows from the view while the request runs.
                PresenciaDataCollection?.Clear();

                if (!this.MostrarPendientes)
                    pendientes = 0;

                PresenciaDataCollection = await DataPresencias.GetPresencias(App.miMainPage.SettingsService.Empresa,
                                                                             App.miMainPage.SettingsService.Trabajador,
                                                                             pendientes,
                                                                             FechaDesde,
                                                                             FechaHasta);


                // On an empty result everything is hidden. When pending records are being shown,
                // settings also record that none are left to validate.
                if (PresenciaDataCollection == null || PresenciaDataCollection.Count == 0)
                {
                    this.NoHayDatos = true;
                    this.EsVisibleEnviarOTP = false;
                    this.EsVisibleVisualizarTodos = false;
                    this.EsVisibleCabecera = false;

                    if (this.MostrarPendientes)
                        App.miMainPage.SettingsService.HayPresenciasPendientesValidacion = false;

                    return;
                }
                else
                {
                    this.NoHayDatos = false;
                    this.EsVisibleVisualizarTodos = true;
                    // Example: three pending rows with Visualizado S, S and N give false, so the
                    // PIN button stays hidden until the third row is opened.
                    this.EsVisibleEnviarOTP = this.MostrarPendientes && this.TodosVisualizados();

                    this.NombreEmpresa = PresenciaDataCollection[0].NombreEmpresa;
                    this.NombreTrabajador = App.miMainPage.SettingsService.NombreCandidato;
                    // A company code of 0 in settings hides the header even when rows exist.
                    if (App.miMainPage.SettingsService.Empresa != 0)
                        this.EsVisibleCabecera = true;
                    else
                        this.EsVisibleCabecera = false;


                    // Comprobamos si hemos devuelto un error
                    if (PresenciaDataCollection[0].Mensaje != null && PresenciaDataCollection[0].Mensaje.Contains("KO"))
                    {
                        this.NoHayDatos = true;
                        this.EsVisibleVisualizarTodos = false;
                        this.EsVisibleEnviarOTP = false;
                        this.EsVisibleCabecera = false;
                        // Shows the text after the first '-' in the error message, so KO-reason
                        // shows reason. The alert is started on the main thread without waiting
                        // for it.
                        MainThread.InvokeOnMainThreadAsync(async () => await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido cargar las presencias: " + PresenciaDataCollection[0].Mensaje.Split('-')[1], "Ok"));
                        return;
                    }
                }


            }
        
            catch (Exception ex)
            { return; }
            finally
            { IsBusyInicial = false; }
        }

        /// <summary>
        /// Registers on the server that the record was viewed, marks it S locally, then downloads
        /// and opens its PDF. Nothing is done while another command holds IsBusy.
        /// </summary>
        public async void ExecuteAbrirPresenciaCommand(Presencia presencia)
        {
            if (IsBusy)
                return;

            FuncionesGlobales f = new FuncionesGlobales();


            // Resolved from the MAUI service provider on each call rather than injected.
            var DataDocus = MauiProgram.Services.GetService<IDataDocumentos>();

            string sNombreFichero;
            String sRutaFichero;

            try
            {
                IsBusy = true;

                var datosEnvio = new Models.Documento();
                var tipoDocumento = new TipoDocumento();

                // Vamos al server but back`end a registrar que el documento se ha visualizado
                string sResultado = await DataPresencias.PostRegistroPresenciaVisualizada(App.miMainPage.SettingsService.Empresa,
                                                                                          presencia.Sucursal,
                                                                                          presencia.TipoEntidad,
                                                                                          App.miMainPage.SettingsService.Trabajador.ToString("00000000"),
                                                                                          presencia.TipoDocumento,
                                                                                          presencia.Contador,
                                                                                          await f.GetIP());
                // Una vez visulizado, se lo ponemos a visto también en el objeto
                presencia.Visualizado = "S";

                // Obtenemos el PDF
                datosEnvio.Empresa = App.miMainPage.SettingsService.Empresa;
                datosEnvio.Centro = presencia.Sucursal;
                datosEnvio.TipoEntidad = presencia.TipoEntidad;
                datosEnvio.Entidad = App.miMainPage.SettingsService.Trabajador.ToString("00000000");
                tipoDocumento.Codigo = presencia.TipoDocumento;
                datosEnvio.TipoDocumento = tipoDocumento;
                datosEnvio.Contador = presencia.Contador;

                // The file name comes from the record's Periodo, so reopening the same period
                // overwrites the same cache file.
                sNombreFichero = "Registro jornada " + presencia.Periodo + ".pdf";
                sRutaFichero = Path.Combine(FileSystem.Current.CacheDirectory, sNombreFichero);

                string filePath = sRutaFichero;


                // Recoge un byte64 con el PDF del documento
                sResultado = await DataDocus.GetDocumento(datosEnvio);

                // Convertir la cadena Base64 a array de bytes
                byte[] pdfBytes = Convert.FromBase64String(sResultado);

                // Guardar el array de bytes en un archivo
                File.WriteAllBytes(filePath, pdfBytes);

                //Acciones para abrir el fichero y presentarlo en el visualizador de la plataforma
                if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet)
                    // iPads
                    await Launcher.Default.OpenAsync(new OpenFileRequest()
                    {
                        Title = sNombreFichero,
                        File = new ReadOnlyFile(sRutaFichero),
                        PresentationSourceBounds = new Rect(0, 20, 0, 0),
                    });

                else
                    // Otros devices
                    await Launcher.Default.OpenAsync(new OpenFileRequest()
                    {
                        Title = sNombreFichero,
                        File = new ReadOnlyFile(sRutaFichero)
                    });
                CargaDatos();
                
                return;

            }
            catch (Exception ex)
            { return; }
            finally
            { IsBusy = false; }
        }

        /// <summary>
        /// Sends the whole current list to the server and opens the single combined PDF it returns.
        /// That PDF is always saved under the same file name in the cache.
        /// </summary>
        public async void ExecuteAbrirTodosCommand()
        { 
           if (IsBusy)
                return;

            FuncionesGlobales f = new FuncionesGlobales();

            if (DependencyService.Get<IDataDocumentos>() == null)
                new DataDocumentos();

            string sNombreFichero;
            String sRutaFichero;

            try
            {
                IsBusy = true;

                // A fixed name means each run replaces the previous combined PDF.
                sNombreFichero = "Registros de Jornadas.pdf";
                sRutaFichero = Path.Combine(FileSystem.Current.CacheDirectory, sNombreFichero);
                string filePath = sRutaFichero;
                
    
                // Recoge un byte64 con el PDF del documento
                string sResultado = await DataPresencias.PostPDFTodasPresencias(this.PresenciaDataCollection,
                                                                                App.miMainPage.SettingsService.Empresa,
                                                                                App.miMainPage.SettingsService.Trabajador.ToString("00000000"),
                                                                                await f.GetIP());

                // Convertir la cadena Base64 a array de bytes
                byte[] pdfBytes = Convert.FromBase64String(sResultado);

                // Guardar el array de bytes en un archivo
                File.WriteAllBytes(filePath, pdfBytes);

                //Acciones para abrir el fichero y presentarlo en el visualizador de la plataforma
                if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet)
                    // iPads
                    await Launcher.Default.OpenAsync(new OpenFileRequest()
                    {
                        Title = sNombreFichero,
                        File = new ReadOnlyFile(sRutaFichero),
                        PresentationSourceBounds = new Rect(0, 20, 0, 0),
                    });

                else
                    // Otros devices
                    await Launcher.Default.OpenAsync(new OpenFileRequest()
                    {
                        Title = sNombreFichero,
                        File = new ReadOnlyFile(sRutaFichero)
                    });

                // IsBusy is cleared here before the reload as well as in finally.
                IsBusy = false;
                CargaDatos();


            }
            catch (Exception ex)
            { return; }
            finally
            { IsBusy = false; }
        }

        /// <summary>
        /// Collects the rows marked PreparadoParaValidar, stamps each with a padded Entidad, the
        /// device IP and the current user, and then requests the PIN before navigating.
        /// </summary>
        public async void ExecuteValidarSeleccionadosCommand()
         {
            if (IsBusy)
                return;

            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            List<Presencia> presencias = new List<Presencia>();

            try
            {
                IsBusy = true;

                foreach (var pre in PresenciaDataCollection)
                {
                    // A null flag counts as not marked.
                    if (pre.PreparadoParaValidar != true)
                        continue;

                    var p = pre;
                    p.Sucursal = pre.Sucursal;
                    p.Cliente = pre.Cliente;
                    p.CentroCliente = pre.CentroCliente;
                    // Entidad is left-padded to eight digits with zeros, for example 42 becomes
                    // 00000042.
                    p.Entidad = pre.Entidad.PadLeft(8, '0');
                    // The IP is fetched again for each marked row.
                    p.IP = await App.miMainPage.fg.GetIP(); ;
                    p.Usuario = App.miMainPage.SettingsService.Usuario;

                    presencias.Add(p);

                }
                // Awaited: if the PIN request fails (a KO answer) or returns nothing, no navigation
                // happens. Its own finally clears IsBusy before this command finishes.
                if (!await this.EnviarCodigoFirma(presencias))
                    return;

                // Primero comprobamos si tenemos Firma avanzada:
                bool usaFirmaAvanzada = await DataMisDatos.GetTrabajadorConFirmaDigitalAvanzada( App.miMainPage.SettingsService.BBDD.ToString(),
                                                                                                 App.miMainPage.SettingsService.Empresa,
                                                                                                 App.miMainPage.SettingsService.CodigoCandidato);

                // The PIN page reads these keys. FIRMAAVANZADA and EMAILSMS travel as S or N
                // strings.
                routeParameters.Clear();
                routeParameters.Add("TIPODOCUMENTO", "PRESENCIAS");
                routeParameters.Add("PRESENCIAS", presencias);
                routeParameters.Add("FIRMAAVANZADA", usaFirmaAvanzada ? "S" : "N");
                routeParameters.Add("EMAILSMS", App.miMainPage.SettingsService.UsaEnvioPINFirmaViaEmail ? "S" : "N");
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageConfirmaPIN.PageRoute,
                                                                       routeParameters, true, false);
            }
            catch (Exception ex)
            { return; }
            finally
            { IsBusy = false; }
         }

        /// <summary>
        /// Returns true for an empty collection. Any exception, such as one from a null collection,
        /// gives false.
        /// </summary>
        public bool TodosVisualizados()
        {
            try
            {
                foreach (Presencia pre in this.PresenciaDataCollection)
                {
                    if (pre.Visualizado != "S")
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            { return false; }
        }

        /// <summary>
        /// Counts the rows marked for validation and warns when there are none. The alerts are not
        /// awaited, so the count returns while they show, and any error returns 0 after showing its
        /// message.
        /// </summary>
        public int PresenciasMarcadasParaValidar()
        {
            int iNumValidar = 0;
            try
            {
                // Reads the backing field directly, which holds the same collection as the
                // property.
                iNumValidar = presenciaDataCollection.Count(x => x.PreparadoParaValidar == true);

                if (iNumValidar <= 0)
                    App.miMainPage.DisplayAlert("¡Atención!", "Es necesario seleccionar algún registro de jornada.", "Ok");

            }
            catch (Exception ex)
            { 
              iNumValidar = 0;
             
              App.miMainPage.DisplayAlert("¡Atención!", ex.Message, "Ok");
            }

            return iNumValidar;
        }
        /// <summary>
        /// Asks the server to generate and send a signing PIN for the given rows, using the
        /// settings database, company, candidate and user plus the device IP. It returns true
        /// unless the answer is null, a KO answer or an exception. The last two show an alert
        /// first.
        /// </summary>
        public async Task<bool> EnviarCodigoFirma(List<Presencia> listPresencias)
        {

            FuncionesGlobales f = new FuncionesGlobales();
            try
            {
                IsBusy = true;

                string sResultado = await DataPresencias.GenerarEnviarPIN(App.miMainPage.SettingsService.BBDD.ToString(),
                                                                          App.miMainPage.SettingsService.Empresa,
                                                                          App.miMainPage.SettingsService.CodigoCandidato,
                                                                          App.miMainPage.SettingsService.Usuario,
                                                                          await f.GetIP(),
                                                                          listPresencias);
                // A null answer gives false with no alert shown.
                if (sResultado == null)
                    return false;
                // "KOK" is tested first because it also contains "KO"; KOK results are shown as
                // information, any other result containing KO as a warning that stops the
                // validation, and all else silently.
                if (sResultado.StartsWith("KOK"))
                    await App.miMainPage.DisplayAlert("Información", sResultado.Replace("KOK-", ""), "Aceptar");
                else if (sResultado.Contains("KO"))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", sResultado.Replace("KO-", ""), "Aceptar");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception message is shown to the user as is.
                await App.miMainPage.DisplayAlert("¡Atención!", ex.Message, "Aceptar");
                return false;
            }
            finally
            { IsBusy = false; }
        }
        #endregion Metodos Publicos
    }
}
