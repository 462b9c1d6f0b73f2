/*
 * Drives a documents screen whose content depends on a type code received through navigation:
 * NOMINAS, CERTIFICADOIRPF, DOCEMPRESA or DOCPERSONAL. ApplyQueryAttributes must run first. It
 * sets that code, chooses between folder-list mode and folder-content mode, builds the title and
 * rebuilds the sorting chips. CargaDatos then loads document types or companies through
 * DataDocumentos, picks a type, fetches the documents, flags empty results, reapplies the saved
 * ordering and builds up to four folder summaries. ExecuteOrdenarCommand re-sorts the loaded list
 * in memory, and ExecuteAbrirDocumentoCommand fetches a document's base64 content, writes it to
 * the cache and opens it. Loading and sorting share IsBusy, while opening uses
 * IsBusyAbrirDocumento.
 */
using EvvoVan.Models;
using EvvoVan.ViewModels.Base;
using EvvoVan.Services.Data;
using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;
using CommunityToolkit.Maui.Core.Extensions;
using DevExpress.Maui.Editors;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Linq;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Input;

namespace EvvoVan.ViewModels.Documentos
{
    public partial class ActDocumentosViewModel : ViewModelBase, IQueryAttributable
    {
        /// <summary>
        /// Created in the constructor. This one takes the tapped Documento, OrdenarCommand takes
        /// the direction text for ExecuteOrdenarCommand, and AceptarFiltrosCommand ignores its
        /// parameter and reloads through ExecuteFiltrarCommand.
        /// </summary>
        public Command AbrirDocumentoCommand { get; set; }
        public Command OrdenarCommand { get; set; }
        public Command AceptarFiltrosCommand { get; set; }

        /// <summary>
        /// Created once in the constructor; every list query and document fetch in this class goes
        /// through it.
        /// </summary>
        DataDocumentos DataDocumentos;

        /// <summary>
        /// CargaDatos, ApplyQueryAttributes and ExecuteAbrirDocumentoCommand all branch on this
        /// code; any value other than the four known ones loads no documents.
        /// </summary>
        public string sTipoDocumento;

        /// <summary>
        /// Starts as "" and is set only from the CARPETA parameter; while it is "", the title gets
        /// no folder suffix.
        /// </summary>
        string sCarpeta;
        /// <summary>
        /// When this is set, CargaDatos selects the document type whose Codigo equals sCarpeta
        /// instead of choosing a default type.
        /// </summary>
        string sCarpetaNombre; 

        /// <summary>
        /// These four hold the folder summaries built by CargaDatos, one per distinct document type
        /// code in the loaded list, each with its document count; NoHayCarpetas becomes true when
        /// all four are null.
        /// </summary>
        [ObservableProperty]
        public TipoDocumento carpeta1;
        [ObservableProperty]
        public TipoDocumento carpeta2;
        [ObservableProperty]
        public TipoDocumento carpeta3;
        [ObservableProperty]
        public TipoDocumento carpeta4;

        /// <summary>
        /// Built by ApplyQueryAttributes from the type code, with ". " and the folder name appended
        /// in folder-content mode.
        /// </summary>
        [ObservableProperty] 
        public string titulo;

        /// <summary>
        /// True in folder-list mode and false when a folder's contents or the IRPF certificate is
        /// shown.
        /// </summary>
        [ObservableProperty]
        public bool esVisibleCarpetas;
        /// <summary>
        /// Set true by ApplyQueryAttributes for DOCPERSONAL.
        /// </summary>
        [ObservableProperty]
        public bool esMisDocumentos;
        /// <summary>
        /// Set true by ApplyQueryAttributes for CERTIFICADOIRPF.
        /// </summary>
        [ObservableProperty]
        public bool esCertificadoIRPF;
        
        /// <summary>
        /// Its Codigo filters the NOMINAS, DOCEMPRESA and DOCPERSONAL queries; a Codigo of "-1"
        /// stands for all types and is cleared by ExecuteFiltrarCommand.
        /// </summary>
        [ObservableProperty]
        public TipoDocumento selectedTipoDocumento;
        [ObservableProperty]
        public Documento selectedDocumento;
        /// <summary>
        /// Date range for the NOMINAS and document queries; the constructor sets it from twelve
        /// months ago to the last day of the current month.
        /// </summary>
        [ObservableProperty]
        public DateTime selectedFechaDesde;
        [ObservableProperty]
        public DateTime selectedFechaHasta;
        /// <summary>
        /// Its Text chooses the sort key in ExecuteOrdenarCommand.
        /// </summary>
        [ObservableProperty]
        public Chip selectedOrderChip;
        /// <summary>
        /// Holds the last direction text given to ExecuteOrdenarCommand, so that CargaDatos can
        /// re-sort with it after a reload.
        /// </summary>
        [ObservableProperty]
        public string selectedOrderAscDescChip;
        /// <summary>
        /// Defaults to the previous year; CargaDatos requires exactly four characters before
        /// parsing it for the certificate query.
        /// </summary>
        [ObservableProperty]
        public string selectedEjercicio;
        [ObservableProperty]
        public DateTime? selectedFechaCertificadoIRPF;
        /// <summary>
        /// CargaDatos sets this to the first company returned for SelectedEjercicio, or to null if
        /// none is returned.
        /// </summary>
        [ObservableProperty]
        public Empresa selectedEmpresaIRPF;

        /// <summary>
        /// True when the last load returned nothing, returned only a message item, or threw.
        /// </summary>
        [ObservableProperty]
        public bool noHayDatos;
        [ObservableProperty]
        public bool noHayCarpetas;

        /// <summary>
        /// Set by CargaDatos after it re-sorts: 0 when the saved direction contains "descendente",
        /// otherwise 180.
        /// </summary>
        [ObservableProperty]
        public int rotacion;
        /// <summary>
        /// Kept separate from IsBusy, so a document can be opened while a load or sort runs, and
        /// only one open runs at a time.
        /// </summary>
        [ObservableProperty]
        public bool isBusyAbrirDocumento;

        /// <summary>
        /// Loads and sorts replace this collection instead of editing it, setting it to null first,
        /// so bindings receive a new instance each time.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<Documento> documentosDataCollection;

        /// <summary>
        /// ApplyQueryAttributes rebuilds these for each type; when no chip is selected, CargaDatos
        /// picks index 0, so the order they are added in matters.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<Chip> chipsOrderDataCollection;

        /// <summary>
        /// Fetched only while empty, so the types load once per instance and later loads reuse
        /// them.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<TipoDocumento> tiposDocumentosDataCollection;

        /// <summary>
        /// Replaced on every CERTIFICADOIRPF load for the current SelectedEjercicio.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<Empresa> empresasIRPFDataCollection;

        /// <summary>
        /// A new source is created at the start of each CargaDatos call and passed to every
        /// DataDocumentos query made in that call.
        /// </summary>
        public CancellationTokenSource TokenSource;

        public ActDocumentosViewModel()
        {
            try
            {
                DataDocumentos = new DataDocumentos();
                DocumentosDataCollection = new ObservableCollection<Documento>(); 
                TiposDocumentosDataCollection = new ObservableCollection<TipoDocumento>();
                chipsOrderDataCollection = new ObservableCollection<Chip>();
                EmpresasIRPFDataCollection = new ObservableCollection<Empresa>();
                Carpeta1 = null;
                Carpeta2 = null;
                Carpeta3 = null;
                Carpeta4 = null;
                SelectedTipoDocumento = null;
                SelectedDocumento = null;
                DateTime dtFin;
                int iNumDiasMesSeleccionado;

                // Default filters: twelve months back, the previous year as the exercise, and a
                // certificate dated now.
                SelectedFechaDesde = DateTime.Now.AddMonths(-12);
                SelectedEjercicio = DateTime.Now.AddYears(-1).Year.ToString();
                SelectedFechaCertificadoIRPF = DateTime.Now;
                SelectedEmpresaIRPF = null;
                EsMisDocumentos = false;
                EsCertificadoIRPF = false;
                NoHayDatos = true;
                NoHayCarpetas = true;

                sCarpeta = "";

                // DaysInMonth gives the last day of the month, so in a 31-day month the range ends
                // on day 31 at midnight, since no time is given.
                iNumDiasMesSeleccionado = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
                dtFin = new DateTime(DateTime.Now.Year, DateTime.Now.Month, iNumDiasMesSeleccionado);
                SelectedFechaHasta= dtFin;

                AceptarFiltrosCommand = new Command(() => ExecuteFiltrarCommand());
                OrdenarCommand = new Command<string>(ExecuteOrdenarCommand);
                AbrirDocumentoCommand = new Command<Documento>(ExecuteAbrirDocumentoCommand);

            }
            catch (Exception ex)
            {
                
            }
            
        }

        /// <summary>
        /// Método para la carga de datos 
        /// Tenemos la propiedad sTipoDocumento, que es la que nos va a indicar el contenido de la carpeta que tenemos que cargar dependiendo del tipo de documento que sea
        /// </summary>
        public async void CargaDatos(bool bCargaCarpetasRecientes = false)
        {
            // Counts the distinct document types seen so far and decides which of the four folders
            // receives the next one.
            int i = 0;
            long lCountDocumento = 0;

            // Code preventing multiple executions.
            if (IsBusy)
                return;

            // Cleared at the start; the result checks below set it again.
            NoHayDatos = false;
            TokenSource = new CancellationTokenSource();

            try
            {

                IsBusy = true;
                // Dropped before the request so nothing from the previous load stays visible; it
                // remains null if no query branch below runs.
                DocumentosDataCollection=null;

                // The certificate path loads companies for the exercise instead of document types.
                if (sTipoDocumento == "CERTIFICADOIRPF")
                {
                    EmpresasIRPFDataCollection = null;
                    EmpresasIRPFDataCollection = await DataDocumentos.GetEmpresasIRPF(SelectedEjercicio, TokenSource);
                    SelectedEmpresaIRPF = EmpresasIRPFDataCollection.FirstOrDefault();
                }
                else
                { 
                    if(TiposDocumentosDataCollection.Count==0)
                    {
                        TiposDocumentosDataCollection.Clear();
                        TiposDocumentosDataCollection = await DataDocumentos.GetTipoDocumentos(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa,sTipoDocumento, false,TokenSource);
                    }
                    // Without a folder name, a default type is chosen only when none is selected
                    // yet; with a folder name, the folder's code chooses it.
                    if (sCarpetaNombre == "" || sCarpetaNombre == null)
                    {
                        if (SelectedTipoDocumento == null)
                        {

                            // For NOMINAS the type with Codigo "N" is preferred, and the first
                            // type is the fallback; for example, types "X" and "N" select "N",
                            // while "X" and "P" select "X".
                            if (sTipoDocumento == "NOMINAS")
                            {
                                var nomina = TiposDocumentosDataCollection.Where(x => x.Codigo == "N").ToList();
                                if (nomina.Count > 0) 
                                { 
                                    SelectedTipoDocumento= TiposDocumentosDataCollection.First(x=>x.Codigo=="N");
                                }
                                else
                                {
                                    SelectedTipoDocumento = TiposDocumentosDataCollection.FirstOrDefault();
                                }
                            }
                            else
                            {
                                SelectedTipoDocumento = TiposDocumentosDataCollection.FirstOrDefault();
                            }

                           
                        }
                    }
                    else
                    {
                        // If no type has the folder's code, the previous selection stays.
                        var nominaTipo = TiposDocumentosDataCollection.Where(x => x.Codigo == sCarpeta).ToList();
                        if (nominaTipo.Count > 0) 
                        {
                            SelectedTipoDocumento= TiposDocumentosDataCollection.First(x=>x.Codigo== sCarpeta);
                        }
                    }
                }

                if (sTipoDocumento == "NOMINAS")
                {
                    // Each type code has its own query; DOCEMPRESA and DOCPERSONAL pass the same
                    // date range and type code as NOMINAS.
                    DocumentosDataCollection = await DataDocumentos.GetNominas(SelectedTipoDocumento.Codigo, SelectedFechaDesde, SelectedFechaHasta, TokenSource);
                }
                else if (sTipoDocumento == "CERTIFICADOIRPF")
                { 
                    // All four checks must pass, or no certificate is requested and the list stays
                    // null; for example, an exercise of "24" fails the length check.
                    if(SelectedEmpresaIRPF != null && SelectedEjercicio != null)
                    {
                        if(SelectedFechaCertificadoIRPF!=null && SelectedEjercicio.Length == 4)
                            DocumentosDataCollection = await DataDocumentos.GetCertificadoRetencionIRPF(SelectedEmpresaIRPF.Codigo, int.Parse(SelectedEjercicio) , SelectedFechaCertificadoIRPF, TokenSource);
                    }
                }
                else if (sTipoDocumento == "DOCEMPRESA")
                {
                    DocumentosDataCollection = await DataDocumentos.GetDocumentosEmpresa(SelectedFechaDesde, SelectedFechaHasta, SelectedTipoDocumento.Codigo, TokenSource);
                }
                else if (sTipoDocumento == "DOCPERSONAL")
                {
                    DocumentosDataCollection = await DataDocumentos.GetDocumentosTrabajador(SelectedFechaDesde, SelectedFechaHasta, SelectedTipoDocumento.Codigo, TokenSource);
                }

                // A null collection means no query branch ran or the data call returned null.
                if (DocumentosDataCollection == null || DocumentosDataCollection.Count==0) //si no hay documentos
                {
                    NoHayDatos = true;
                }
                else if (DocumentosDataCollection.Count == 1 && DocumentosDataCollection[0].Mensaje != null && DocumentosDataCollection[0].Mensaje.Trim() != "") //si me devuelve un objeto con un mensaje tambien nos sale el nohaydatos
                {
                    // A single item with a non-blank Mensaje carries a message, not a document, so
                    // the list is emptied and shown as having no data.
                    NoHayDatos = true;
                    DocumentosDataCollection.Clear();
                }
                else
                {
                    NoHayDatos = false;
                    // IsBusy is released here because ExecuteOrdenarCommand returns at once while
                    // it is true; otherwise the saved order could not be reapplied below.
                    IsBusy = false;

                    // On the first load, with no chip chosen, the first chip is selected without
                    // sorting; later loads that have both a chip and a direction re-sort the new
                    // list with them.
                    if(ChipsOrderDataCollection.Count>0 && SelectedOrderChip == null)
                    {
                        SelectedOrderChip = ChipsOrderDataCollection[0];
                    }
                    else if(ChipsOrderDataCollection.Count > 0 && SelectedOrderChip != null && SelectedOrderAscDescChip!=null)
                    {
                        ExecuteOrdenarCommand(SelectedOrderAscDescChip);

                        if (SelectedOrderAscDescChip.ToLower().Contains("descendente"))
                        {
                            Rotacion = 0;
                        }
                        else
                        {
                            Rotacion = 180;
                        }

                    }
                }

                // Folders are built only when documents were listed and the type is not the
                // certificate.
                if ((!NoHayDatos) && (sTipoDocumento != "CERTIFICADOIRPF") ) //si hay datos
                {
                    //Cargamos el listado de carpetas
                    foreach (Documento doc in DocumentosDataCollection.DistinctBy(h=>h.TipoDocumento.Codigo).ToObservableCollection())
                    {
                        // For example, codes N, N and P give Carpeta1 the code N with a count of
                        // 2, and Carpeta2 the code P with a count of 1.
                        lCountDocumento = DocumentosDataCollection.LongCount(j => j.TipoDocumento.Codigo == doc.TipoDocumento.Codigo);

                        if (i == 0) 
                        {
                                Carpeta1 = new TipoDocumento { TipoDocumentoEnAPP=sTipoDocumento, Codigo = doc.TipoDocumento.Codigo, Nombre = doc.TipoDocumento.Nombre, NumDocumentos = lCountDocumento }; ;
                        }
                        else if (i == 1)  
                        {
                                Carpeta2 = new TipoDocumento { TipoDocumentoEnAPP=sTipoDocumento, Codigo = doc.TipoDocumento.Codigo, Nombre = doc.TipoDocumento.Nombre, NumDocumentos = lCountDocumento }; ;
                        }
                        else if (i == 2) 
                        {
                                Carpeta3 = new TipoDocumento { TipoDocumentoEnAPP=sTipoDocumento, Codigo = doc.TipoDocumento.Codigo, Nombre = doc.TipoDocumento.Nombre, NumDocumentos = lCountDocumento }; ;
                        }
                        else if (i == 3) 
                        {
                                Carpeta4= new TipoDocumento { TipoDocumentoEnAPP=sTipoDocumento, Codigo = doc.TipoDocumento.Codigo, Nombre = doc.TipoDocumento.Nombre, NumDocumentos = lCountDocumento }; ;
                        }
                        // Each distinct type takes the next folder; types beyond the fourth get none.
                        i++;
                    }
                }

                //si no me devuelve información o es null, la carpeta viene a null (en este caso, en los métodos de documentos devuelvo un null para no tener que andar con el try catch y los mensajes de error), 
                //y tengo que indicarlo para mostrar el "no hay carpetas"
                if (Carpeta1 == null && Carpeta2 == null &
                    Carpeta3 == null && Carpeta4 == null)
                    NoHayCarpetas = true;
                else
                    NoHayCarpetas = false;


            }
            catch (Exception ex)
            {
                // Any failure during the load shows the empty state; the finally block still
                // releases IsBusy.
                NoHayDatos = true;
            }
            finally
            {
                // Reset the data request status. 
                this.IsBusy = false;
            }
        }


        /// <summary>
        /// Comando para actualizar los datos cuando se cambia el filtro de tipo de documento
        /// </summary>
        public void ExecuteFiltrarCommand()
        { 
            try
            {
                // "-1" is the all-types entry. Clearing it lets CargaDatos choose the type again:
                // the default type when no folder name is set, or sCarpeta's type when one is.
                if(SelectedTipoDocumento!=null && SelectedTipoDocumento.Codigo=="-1") //TODOS
                {
                    SelectedTipoDocumento = null;
                }
              
                // CargaDatos is async void, so this call returns at its first await, and its
                // errors are caught inside CargaDatos rather than here.
                CargaDatos(false);
               
            }
            catch (Exception ex)
            {

            }

        }


        public void ExecuteOrdenarCommand(string sOrden)
        {

            // Code preventing multiple executions.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {


                // The sort works on a copy of the current list, and the result becomes a new
                // collection.
                ObservableCollection<Documento> datosRefij = DocumentosDataCollection.ToObservableCollection<Documento>();

                DocumentosDataCollection=null;

                // Stored so that CargaDatos can reapply the same direction after the next reload.
                SelectedOrderAscDescChip = sOrden;

                // The chip text picks the sort key. The order is ascending only when the
                // lowercased direction contains "ascendente", and descending otherwise; for
                // example, "Importe" with "Descendente" puts the highest amount first.
                switch (SelectedOrderChip.Text)
                {
                    case "Fecha":

                        if (sOrden.ToLower().Contains("ascendente"))
                        {
                            // OrderBy and OrderByDescending are stable, so items with equal keys
                            // keep their previous relative order.
                            DocumentosDataCollection = datosRefij.OrderBy(h => h.Fecha).ToObservableCollection();
                        }
                        else
                        {
                            DocumentosDataCollection = datosRefij.OrderByDescending(h => h.Fecha).ToObservableCollection();
                        }


                        break;

                    case "Fecha liquidación":

                        if (sOrden.ToLower().Contains("ascendente"))
                        {
                            DocumentosDataCollection = datosRefij.OrderBy(h => h.FechaLiquidacion).ToObservableCollection();
                        }
                        else
                        {
                            DocumentosDataCollection = datosRefij.OrderByDescending(h => h.FechaLiquidacion).ToObservableCollection();
                        }


                        break;

                    case "Fecha ingreso":

                        if (sOrden.ToLower().Contains("ascendente"))
                        {

                            DocumentosDataCollection = datosRefij.OrderBy(h => h.FechaIngreso).ToObservableCollection();
                        }
                        else
                        {
                            DocumentosDataCollection = datosRefij.OrderByDescending(h => h.FechaIngreso).ToObservableCollection();
                        }

                        break;

                    case "Importe":

                        if (sOrden.ToLower().Contains("ascendente"))
                        {
                            DocumentosDataCollection = datosRefij.OrderBy(h => h.Importe).ToObservableCollection();
                        }
                        else
                        {
                            DocumentosDataCollection = datosRefij.OrderByDescending(h => h.Importe).ToObservableCollection();
                        }

                        break;

                    case "Nombre":

                        if (sOrden.ToLower().Contains("ascendente"))
                        {
                            DocumentosDataCollection = datosRefij.OrderBy(h => h.Nombre).ToObservableCollection();
                        }
                        else
                        {
                            DocumentosDataCollection = datosRefij.OrderByDescending(h => h.Nombre).ToObservableCollection();
                        }

                        break;

                    case "Tipo":

                        if (sOrden.ToLower().Contains("ascendente"))
                        {
                            DocumentosDataCollection = datosRefij.OrderBy(h => h.Tipo).ToObservableCollection();
                        }
                        else
                        {
                            DocumentosDataCollection = datosRefij.OrderByDescending(h => h.Tipo).ToObservableCollection();
                        }

                        break;

                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Reset the data request status. 
                this.IsBusy = false;
            }
        }


        public async void ExecuteAbrirDocumentoCommand(Documento documentoSeleccionado)
        {

            // Code preventing multiple executions.
            if (IsBusyAbrirDocumento)
                return;
            // The finally block clears this flag on every exit, including the early returns when
            // no content arrives.
            IsBusyAbrirDocumento = true;

            string sNombreFichero;

            try
            {

                    SelectedDocumento = documentoSeleccionado;

                    if (sTipoDocumento == "NOMINAS")
                    {
                        // FechaLiquidacion is formatted as day_month; for example, day 5 of month
                        // 3 gives "Nomina_05_03.pdf".
                        sNombreFichero = "Nomina_" + SelectedDocumento.FechaLiquidacion.ToString("dd_MM") + ".pdf";

                        // Content is fetched only when the document is opened, as base64 text; a
                        // null or empty result stops without opening anything.
                        SelectedDocumento.Archivo = await DataDocumentos.GetDocumentoNomina(SelectedDocumento);

                        if (SelectedDocumento.Archivo == null || SelectedDocumento.Archivo == "")
                            return;
                    }
                    else if (sTipoDocumento == "CERTIFICADOIRPF")
                    {
                        // For the certificate, the name and content come from the first item of
                        // the loaded list whichever item was tapped, and no extra request is made.
                        sNombreFichero = DocumentosDataCollection[0].Nombre;

                        SelectedDocumento.Archivo = DocumentosDataCollection[0].Archivo;

                        if (SelectedDocumento.Archivo == null || SelectedDocumento.Archivo=="")
                            return;
                    }
                    else
                    {
                        // The other types use the document's own file name and fetch its content
                        // from the generic document call.
                        sNombreFichero = SelectedDocumento.NombreFichero;

                        SelectedDocumento.Archivo = await DataDocumentos.GetDocumento(SelectedDocumento);

                        if (SelectedDocumento.Archivo == null || SelectedDocumento.Archivo == "")
                            return;
                    }

                    // Files go to the app cache directory; File.WriteAllBytes overwrites any
                    // earlier file with the same name.
                    string targetFile = Path.Combine(FileSystem.Current.CacheDirectory, sNombreFichero);

                    // Archivo holds base64 text, which is decoded to bytes here.
                    File.WriteAllBytes(targetFile, Convert.FromBase64String(SelectedDocumento.Archivo));

                    // The launcher passes the file to the operating system; on iOS tablets the
                    // request carries a small rectangle near the top as its presentation source,
                    // and elsewhere it uses Rect.Zero.
                    await Launcher.Default.OpenAsync(new OpenFileRequest()
                    {
                        Title = sNombreFichero,
                        File = new ReadOnlyFile(targetFile),
                        PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                        ? new Rect(0, 20, 0, 0)
                        : Rect.Zero
                    });

            }
            catch (Exception ex)
            {
                
            }
            finally
            {
                IsBusyAbrirDocumento = false;
            }
        }


        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            try
            {
                // Runs only when CARPETA or ID is present; otherwise nothing on the view model
                // changes.
                if (!string.IsNullOrEmpty((string)query.GetValueOrDefault("CARPETA")) || !string.IsNullOrEmpty((string)query.GetValueOrDefault("ID")))
                {
                    // A present CARPETA selects folder-content mode, which reads all the
                    // parameters; otherwise folder-list mode reads only ID.
                    if (!string.IsNullOrEmpty((string)query.GetValueOrDefault("CARPETA")))
                    {
                        //mostramos el contenido de la carpeta
                        sCarpeta = (string)query.GetValueOrDefault("CARPETA");

                        if (sCarpeta != "")
                        {
                            sTipoDocumento = (string)query.GetValueOrDefault("ID");
                            sCarpetaNombre = (string)query.GetValueOrDefault("CARPETANOMBRE");
                            // In folder-content mode the navigation also carries the previous
                            // filters and ordering, which CargaDatos reuses.
                            SelectedFechaDesde = (DateTime)query.GetValueOrDefault("FECHADESDE");
                            SelectedFechaHasta = (DateTime)query.GetValueOrDefault("FECHAHASTA");
                            SelectedOrderChip = (Chip)query.GetValueOrDefault("ORDENCHIP");
                            SelectedOrderAscDescChip = (string)query.GetValueOrDefault("ORDENCHIPASCDES");
                            EsVisibleCarpetas = false;
                        }
                    }
                    else
                    {
                        //mostramos las carpetas

                        sTipoDocumento = (string)query.GetValueOrDefault("ID");
                        // Switches to folder-list mode and clears the chosen chip, so that
                        // CargaDatos selects the first chip again.
                        EsVisibleCarpetas = true;

                        SelectedOrderChip = null;
                        // Emptying the dictionary means a later call with the same dictionary
                        // finds no keys and changes nothing.
                        query.Clear();
                    }

                    // Rebuilt on every call; CERTIFICADOIRPF adds no chips, so CargaDatos never
                    // re-sorts its list.
                    ChipsOrderDataCollection.Clear();


                    if (sTipoDocumento == "NOMINAS")
                    {
                        Titulo = "Mis Nóminas";
                        ChipsOrderDataCollection.Add(new Chip { Text = "Nombre", IsVisible = true });
                        // IsSelected marks only the chip itself; SelectedOrderChip stays unset
                        // here, and CargaDatos later picks index 0, which is "Nombre".
                        ChipsOrderDataCollection.Add(new Chip { Text = "Fecha liquidación", IsSelected = true, IsVisible = true }); //que se seleccione por defecto
                        ChipsOrderDataCollection.Add(new Chip { Text = "Importe", IsVisible = true });
                        ChipsOrderDataCollection.Add(new Chip { Text = "Tipo", IsVisible = true });
                        ChipsOrderDataCollection.Add(new Chip { Text = "Fecha ingreso", IsVisible = true });

                    }
                    else if (sTipoDocumento == "DOCEMPRESA")
                    {
                        Titulo = "Doc. Empresa";
                        ChipsOrderDataCollection.Add(new Chip { Text = "Nombre", IsVisible = true });
                        ChipsOrderDataCollection.Add(new Chip { Text = "Fecha", IsSelected = true, IsVisible = true });
                        ChipsOrderDataCollection.Add(new Chip { Text = "Tipo", IsVisible = true });

                    }
                    else if (sTipoDocumento == "DOCPERSONAL")
                    {
                        Titulo = "Doc. Personal";
                        EsMisDocumentos = true;

                        ChipsOrderDataCollection.Add(new Chip { Text = "Nombre", IsVisible = true });
                        ChipsOrderDataCollection.Add(new Chip { Text = "Fecha", IsSelected = true, IsVisible = true });
                        ChipsOrderDataCollection.Add(new Chip { Text = "Tipo", IsVisible = true });

                    }
                    else if (sTipoDocumento == "CERTIFICADOIRPF")
                    {

                        Titulo = "Certificado IRPF";

                        // The certificate never shows folders, even when navigation sends only ID.
                        EsVisibleCarpetas = false;
                        EsCertificadoIRPF = true;
                    }

                    // For example, NOMINAS with a folder named Extra gives "Mis Nóminas. Extra";
                    // while sCarpeta is "", the title stays unchanged.
                    Titulo = Titulo + (sCarpeta == "" ? "" : ". " + sCarpetaNombre); //añadimos el nombre de la carpeta

                }
            }
            catch (Exception ex)
            {

            }

        }




    }
}
