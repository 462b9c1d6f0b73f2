/*
 * Backs the screen for entering, editing and deleting a daily work-hours part for a contract: up
 * to two entry/exit time pairs plus a set of numeric concept quantities. CargaDatos fills the
 * bindable state from the selected Contrato in insert mode, or from an existing Parte in modify
 * mode. It then loads the concepts and, when modifying, any discrepancy, and builds one numeric
 * editor per visible concept inside gridConceptos. On save, PostParte runs Validar, which checks
 * both pairs through ValidateFechas1 and ValidateFechas2 and, on iOS, turns the typed strings into
 * TimeSpan values; it then posts the part to IDataPresencias with action code "I" or "M", while
 * EliminaParte posts "E". The caller must set Estado, Contrato or Parte, gridConceptos and, for a
 * modified part with a discrepancy, CheckDiscrepanciasActivo before CargaDatos runs; the shared
 * flag bNoValides switches part of the validation off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using EvvoVan.Services.Interfaces;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.Base;
using EvvoVan.Validations;
using DevExpress.Maui.Editors;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace EvvoVan.ViewModels.RegistroHoras
{
    public partial class CapturaParteViewModel : ViewModelBase {

        #region Propiedades
        /// <summary>
        /// Contract the new part belongs to; only the insert paths of CargaDatos and PostParte read
        /// it, so it must be set before they run when Estado is Insertar.
        /// </summary>
        public ContratoActivo Contrato;
        /// <summary>
        /// The toolkit generates a public Parte property from this field; in modify mode it
        /// supplies every initial value and is the object PostParte and EliminaParte send to the
        /// service.
        /// </summary>
        [ObservableProperty]
        public Parte parte;
        [ObservableProperty]
        public DateTime fechaParte;
        [ObservableProperty]
        public String nombreCliente;
        [ObservableProperty]
        public String nombreCentroCliente;
        [ObservableProperty]
        public bool solicitudEnviada;
        /// <summary>
        /// Callback run at the end of CargaDatos only in modify mode when the loaded part has a
        /// discrepancy; invoking it while unset throws, which CargaDatos catches and reports as an
        /// alert.
        /// </summary>
        public Action CheckDiscrepanciasActivo;

        #endregion

        #region Variables

        /// <summary>
        /// Times as loaded from the part being modified, assigned together with the editable values
        /// in CargaDatos; the insert path does not touch them.
        /// </summary>
        public TimeSpan? Entrada1Inicial;
        public TimeSpan? Entrada2Inicial;
        public TimeSpan? Salida1Inicial;
        public TimeSpan? Salida2Inicial;
        /// <summary>
        /// Text versions of the four times used on iOS, holding either "hhmm" or "hh:mm"; Validar
        /// parses them into the ValidatableObject values, while on Android the values are checked
        /// directly.
        /// </summary>
        [ObservableProperty]
        public string entrada1IOS;
        [ObservableProperty]
        public string salida1IOS;
        [ObservableProperty]
        public string entrada2IOS;
        [ObservableProperty]
        public string salida2IOS;
        /// <summary>
        /// Date picker bounds: in insert mode from the service's minimum date up to today, in
        /// modify mode both pinned to the part's own date so the date cannot be changed.
        /// </summary>
        [ObservableProperty]
        public DateTime maxDate;
        [ObservableProperty]
        public DateTime minDate;
        [ObservableProperty]
        public bool hayDiscrepancia;
        /// <summary>
        /// Copy of HayDiscrepancia taken when a part is loaded for modification, so the starting
        /// state stays available if HayDiscrepancia later changes.
        /// </summary>
        [ObservableProperty]
        public bool cargaInicialConDiscrepancia;
        [ObservableProperty]
        public Boolean permiteModificar;
        /// <summary>
        /// Whether the second schedule is in use; on load it becomes true when the part has a
        /// second entry or a discrepancy.
        /// </summary>
        [ObservableProperty]
        public bool hayHorario2 = false;
        [ObservableProperty]
        public Discrepancia discrepancia = new Discrepancia();

        private IDataPresencias _dataPresencias;
        /// <summary>
        /// While true, every validation check that tests this flag is skipped and those fields stay
        /// valid; PostParte keeps it true during the reload after a successful insert and resets it
        /// to false on exit.
        /// </summary>
        private bool bNoValides = false;

        [ObservableProperty]
        public string mensajeAccion = "Un segundo...";

        /// <summary>
        /// Each time carries its own IsValid, Error and HelpText, which the validation methods
        /// reset and then fill.
        /// </summary>
        [ObservableProperty]
        public ValidatableObject<TimeSpan?> entrada1 = new ValidatableObject<TimeSpan?>();
        [ObservableProperty]
        public ValidatableObject<TimeSpan?> salida1 = new ValidatableObject<TimeSpan?>();
        [ObservableProperty]
        public ValidatableObject<TimeSpan?> entrada2 = new ValidatableObject<TimeSpan?>();
        [ObservableProperty]
        public ValidatableObject<TimeSpan?> salida2 = new ValidatableObject<TimeSpan?>();
        /// <summary>
        /// The two values Estado is compared with; CargaDatos and PostParte take the insert path
        /// only for Insertar and the modify path for any other value.
        /// </summary>
        public static int Insertar = 1;
        public static int Modificar = 2;
        [ObservableProperty]
        public bool isBusyInicial;
        public int Estado;
        [ObservableProperty]
        public List<Concepto> conceptos = new List<Concepto>();
        public bool SoloUnContrato;
        /// <summary>
        /// Grid the concept editors are placed in; the view must assign it before CargaDatos,
        /// because CreaGridConceptos clears and refills it.
        /// </summary>
        public Grid gridConceptos;
        #endregion

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public CapturaParteViewModel(IDataPresencias dataPresencias) {
            try {
                _dataPresencias = dataPresencias;
                // SolicitudEnviada becomes true only after a deletion the service accepts, in
                // EliminaParte.
                this.SolicitudEnviada = false;
            } catch (Exception Ex)
            { }
        }

        #region Public Methods
        /// <summary>
        /// Loads the screen state for the current Estado; a call made while another is loading
        /// returns at once because of IsBusyInicial, and any exception ends in an alert, with the
        /// flag cleared in finally.
        /// </summary>
        public async Task CargaDatos()
        {
            if (IsBusyInicial)
                return;

            try {
                IsBusyInicial = true;
                MensajeAccion = "Un segundo, obteniendo datos";

                if (Estado == Insertar)
                {
                    MaxDate = DateTime.Now.Date;
                    // The reply is either a date string or an error text containing "KO"; on error
                    // the second hyphen-separated piece is shown and loading stops, leaving the
                    // fields as they were.
                    String sFechaMin = await _dataPresencias.GetFechaMinimaPartes(App.miMainPage.SettingsService.BBDD.ToString(),Contrato.Empresa, Contrato.CentroxContra, Contrato.Cliente,Contrato.CentroCliente, Contrato.Contrato);
                    if (sFechaMin.Contains("KO"))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "Se ha producido un imprevisto: " + sFechaMin.Split('-')[1], "Ok");
                        return;                   
                    }
                    // Only the date part is kept, so the picker cannot go earlier than the first
                    // day the service allows.
                    MinDate = System.Convert.ToDateTime(sFechaMin).Date;                                                                                  
                    // New parts start on today with all four times and their iOS texts cleared;
                    // Discrepancia becomes null here, not an empty object.
                    FechaParte = DateTime.Now.Date;                    
                    NombreCliente = Contrato.NombreCliente;
                    NombreCentroCliente = Contrato.NombreCentroCliente;
                    HayDiscrepancia = false;
                    HayHorario2 = false;
                    Discrepancia = null;
                    Entrada1.Value = null;
                    Salida1.Value = null;
                    Entrada2.Value = null;
                    Salida2.Value = null;
                    Entrada1IOS = null;
                    Salida1IOS = null;
                    Entrada2IOS = null;
                    Salida2IOS = null;
                    // Insert mode fetches the contract's default concepts, passing CodigoxContra
                    // as the CPD argument.
                    await CargaConceptos(App.miMainPage.SettingsService.BBDD.ToString(), Contrato.Empresa, Contrato.CentroxContra, Contrato.Cliente, Contrato.CentroCliente, Contrato.CodigoxContra);
                }
                else
                {
                    // Modify mode collapses the picker range to the part's own date.
                    FechaParte = Parte.FechaParte;
                    MaxDate = Parte.FechaParte;
                    MinDate = Parte.FechaParte;
                    NombreCliente = Parte.NombreCliente;
                    NombreCentroCliente = Parte.NombreCentroCliente;
                    HayDiscrepancia = Parte.HayDiscrepancia;
                    CargaInicialConDiscrepancia = HayDiscrepancia;
                    // Each assignment sets both the initial copy and the editable value to the
                    // loaded time.
                    Entrada1.Value = Entrada1Inicial = Parte.Entrada1;
                    Salida1.Value = Salida1Inicial = Parte.Salida1;
                    Entrada2.Value = Entrada2Inicial = Parte.Entrada2;
                    Salida2.Value = Salida2Inicial = Parte.Salida2;
                    HayHorario2 = (Parte.Entrada2 != null || HayDiscrepancia);
                    // A null nullable TimeSpan gives "". A value gives "hhmm", e.g. 08:30 becomes
                    // "0830".
                    Entrada1IOS = Entrada1.Value?.ToString("hhmm") ?? "";
                    Salida1IOS = Salida1.Value?.ToString("hhmm") ?? "";
                    Entrada2IOS = Entrada2.Value?.ToString("hhmm") ?? "";
                    Salida2IOS = Salida2.Value?.ToString("hhmm") ?? "";

                    // Modify mode loads the concept quantities saved for this part and then its
                    // discrepancy, which is fetched only if the part is flagged.
                    await CargaConceptos(App.miMainPage.SettingsService.BBDD.ToString(), Parte.Empresa, Parte.Centro, Parte.Cliente, Parte.CentroCliente, Parte.Trabajador, Parte.Contrato, Parte.CPD, Parte.FechaParte,HayDiscrepancia);
                    await CargaDiscrepancia(App.miMainPage.SettingsService.BBDD.ToString(), Parte.Empresa, Parte.Centro, Parte.Cliente, Parte.CentroCliente, Parte.Trabajador, Parte.Contrato, Parte.CPD, Parte.FechaParte,Parte.HayDiscrepancia);
                }

                // Built after the concept list is final in both modes, because each editor takes
                // its starting value from Conceptos.
                await CreaGridConceptos(Conceptos);

                if (Estado == Modificar) {
                    if (HayDiscrepancia) 
                        CheckDiscrepanciasActivo();
                }
            }
            catch (Exception Ex)
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "Se ha producido un imprevisto al obtener el parte: " + Ex.Message, "Ok");
            }
            finally
            {
                // Runs even after the early return on a "KO" date, so a later call can load again.
                IsBusyInicial = false;
            }
        }
        /// <summary>
        /// Método que nos permite obtener los conceptos asociados al contrato seleccionado
        /// </summary>
        /// <param name="Empresa"></param>
        /// <param name="Centro"></param>
        /// <param name="Cliente"></param>
        /// <param name="CentroCliente"></param>
        /// <param name="CPD"></param>
        /// <returns></returns>
        private async Task CargaConceptos(String BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int CPD)
        {
            try {
                // Emptying the current list first means a "KO" reply, an empty reply or an
                // exception all leave the screen with no concepts.
                if (Conceptos != null)
                    Conceptos.Clear();
                // The service signals failure inside the collection: when the first element's
                // Mensaje contains "KO", the alert shows the second hyphen-separated piece of that
                // message.
                ObservableCollection<Concepto> conceptos = await _dataPresencias.GetConceptosParte(BBDD, Empresa, Centro, Cliente, CentroCliente, CPD);
                if (conceptos.Count > 0) {
                    if (conceptos[0].Mensaje != null && conceptos[0].Mensaje.Contains("KO"))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido obtener los conceptos: " + conceptos[0].Mensaje.Split('-')[1], "Ok");
                        if (conceptos != null)
                            conceptos.Clear();
                    }
                    else
                    {
                        // On success the list is replaced by a copy of the returned collection
                        // rather than filled in place.
                        Conceptos = conceptos.ToList();
                    }
                }
            } catch (Exception Ex)
            {
                if (Conceptos != null)
                    Conceptos.Clear();
            }   
        }

        /// <summary>
        /// Same flow as the overload above, but fetches the quantities already stored for one part,
        /// keyed by worker, contract, CPD, date and discrepancy flag.
        /// </summary>
        private async Task CargaConceptos(String BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int Contrato, int CPD, DateTime Fecha, Boolean HayDiscrepancia)
        {
            try
            {
                if (Conceptos != null)
                    Conceptos.Clear();
                ObservableCollection<Concepto> conceptos = await _dataPresencias.GetConceptosPorParte(BBDD, Empresa, Centro, Cliente, CentroCliente, Trabajador, Contrato, CPD, Fecha,HayDiscrepancia);
                if (conceptos.Count > 0)
                {
                    if (conceptos[0].Mensaje != null && conceptos[0].Mensaje.Contains("KO"))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido obtener los conceptos: " + conceptos[0].Mensaje.Split('-')[1], "Ok");
                        if (conceptos != null)
                            conceptos.Clear();
                    }
                    else
                    {
                        Conceptos = conceptos.ToList();
                    }
                }
            }
            catch (Exception Ex) {
                if (Conceptos != null)
                    Conceptos.Clear();   
            }
        }
        /// <summary>
        /// Método que nos retorna los posibles motivos de discrepancias de un contrato determinado
        /// </summary>
        /// <param name="BBDD"></param>
        /// <param name="Empresa"></param>
        /// <param name="Centro"></param>
        /// <param name="Cliente"></param>
        /// <param name="CentroCliente"></param>
        /// <param name="Trabajador"></param>
        /// <param name="Contrato"></param>
        /// <param name="CPD"></param>
        /// <param name="Fecha"></param>
        /// <param name="HayDiscrepancia"></param>
        /// <returns></returns>
        private async Task CargaDiscrepancia(String BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int Contrato, int CPD, DateTime Fecha, Boolean HayDiscrepancia) {
            try
            {
                // Cleared first, so a part without a discrepancy, a "KO" reply or an exception all
                // leave Discrepancia null.
                Discrepancia = null;
                if (HayDiscrepancia)
                {
                    Discrepancia discrepancia = await _dataPresencias.GetDiscrepanciaPartePorConceptos(BBDD, Empresa, Centro, Cliente, CentroCliente, Trabajador, Contrato, CPD, Fecha);
                    if (discrepancia.Mensaje != null && discrepancia.Mensaje.Contains("KO"))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "Se ha producido un impreviso al cargar las discrepancias: " + discrepancia.Mensaje.Split('-')[1], "Ok");
                        discrepancia = null;
                    }

                    Discrepancia = discrepancia;
                }
            }
            catch (Exception EX) {
                await App.miMainPage.DisplayAlert("¡Atención!", "Se ha producido un impreviso al cargar las discrepancias: " + EX.Message, "Ok");
            }
        }
        /// <summary>
        /// Método que nos crea un grid con los conceptos obtenidos a través del contrato
        /// </summary>
        /// <param name="conceptos"></param>
        /// <returns></returns>
        public async Task CreaGridConceptos(List<Concepto> conceptos)
        {
            // iConceptosVisibles counts the editors already placed and decides the next cell; iRow
            // is the index of the last row added, starting before row 0.
            int iConceptos = 0;
            int iConceptosVisibles = 0;
            int iRow = -1;
            ResourceDictionary resource;
            ResourceDictionary resourceColors;

            try
            {
                // Previous editors and rows are removed so that repeated loads do not stack
                // controls.
                gridConceptos.Children.Clear();
                gridConceptos.RowDefinitions.Clear();
                gridConceptos.ColumnDefinitions.Clear();

                foreach (Concepto concepto in conceptos)
                {
                    // Concepts flagged OmiteEnPartes get no editor and take no grid cell.
                    if (concepto.OmiteEnPartes == false)
                    {
                        //Pintamos un solo concepto (Ambas columnas) o dos conceptos (Primera columna)
                        int iColumna;

                        // Editors go two per row: an even count opens a new star-height row and
                        // uses column 0, an odd count uses column 1 of that row. For example,
                        // three visible concepts land at row 0 column 0, row 0 column 1 and row 1
                        // column 0.
                        if (iConceptosVisibles % 2 == 0)
                        {
                            RowDefinition row = new RowDefinition();
                            row.Height = GridLength.Star;
                            gridConceptos.RowDefinitions.Add(row);

                            iColumna = 0;
                            iRow++;
                        }
                        else
                        {
                            iColumna = 1;
                        }

                        // Styles are read from the second merged dictionary and colors from the
                        // first, so the app must merge its dictionaries in that order.
                        resource = Application.Current.Resources.MergedDictionaries.ElementAt<ResourceDictionary>(1);
                        resourceColors = Application.Current.Resources.MergedDictionaries.ElementAt<ResourceDictionary>(0);

                        decimal maximo = new decimal(99.99);
                        // The type is fetched from the service for each concept; a type containing
                        // "P" or "A" keeps the 99.99 cap, and any other type allows up to
                        // 999999.99.
                        var sTipoConcepto = await _dataPresencias.GetTipoConcepto(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, concepto.Codigo);
                        if (sTipoConcepto.Contains("P") == false && sTipoConcepto.Contains("A") == false)
                            maximo = new decimal(999999.99);

                        // Each editor shows the concept name as its label with two decimals and a
                        // floor of 0, and starts at the saved quantity, with zero or negative
                        // quantities shown as 0.
                        NumericEdit cantidad = new NumericEdit
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Style = (Style)resource["NumericEditStyle"],
                            TextFontSize = 14,
                            LabelFontSize = Device.RuntimePlatform == "iOS" ? 10 : 13,
                            ClearIconVisibility = DevExpress.Maui.Core.IconVisibility.Always,
                            ClearIconColor = (Color)resourceColors["Blue300Accent"],
                            Margin = new Thickness(15, 5),
                            IsLabelFloating = false,
                            LabelText = concepto.Nombre,
                            PlaceholderText = "0,00",
                            DisplayFormat = "n2", //Formato númerico
                            MaxValue = maximo, //Ajustamos el valor máximo
                            MinValue = 0, //Ajustamos el valor mínimo
                            SelectValueOnFocus = true, //Al recibir el focus seleccionamos todo el texto
                            Value = (decimal)(concepto.Cantidad > 0 ? concepto.Cantidad : 0) //Asignamos el valor inicial
                        };

                        Grid.SetColumn(cantidad, iColumna);
                        Grid.SetRow(cantidad, iRow);
                        gridConceptos.Children.Add(cantidad);

                        iConceptosVisibles++;
                    }
                    iConceptos++;
                }
            }
            catch (Exception Ex) {
            }
        }
        /// <summary>
        /// Método que nos efectua las validaciones necesarias en los dos horarios de la jornada seleccionada
        /// </summary>
        /// <returns></returns>
        public Task<Boolean> Validar()
        {
            try {

                // ValidateFechas1 also runs ValidateFechas2, so after this call all four IsValid
                // flags reflect the current input.
                ValidateFechas1();

                // On iOS the typed strings become TimeSpan values only when all four fields
                // passed. A string without a colon is padded to four characters and split after
                // two, so "0830" becomes "08:30" and "12" becomes "12:00". A string with a colon
                // is only padded, so "8:3" becomes "8:30", and an empty string clears the value.
                if (Entrada1.IsValid && Salida1.IsValid && Entrada2.IsValid && Salida2.IsValid && Device.RuntimePlatform == "iOS") {
                    if (Entrada1IOS != null && Entrada1IOS != "") {
                        if (Entrada1IOS.Contains(":") == false)
                            Entrada1.Value = TimeSpan.Parse(Entrada1IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                        else
                            Entrada1.Value = TimeSpan.Parse(Entrada1IOS.ToString().PadRight(4, '0'));
                    }
                    else
                        Entrada1.Value = null;
                    if (Salida1IOS != null && Salida1IOS != "") {
                        if (Salida1IOS.Contains(":") == false)
                            Salida1.Value = TimeSpan.Parse(Salida1IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                        else
                            Salida1.Value = TimeSpan.Parse(Salida1IOS.ToString().PadRight(4, '0'));
                    }
                    else
                        Salida1.Value = null;


                    if (Entrada2IOS != null && Entrada2IOS != "") {
                        if (Entrada2IOS.Contains(":") == false)
                            Entrada2.Value = TimeSpan.Parse(Entrada2IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                        else
                            Entrada2.Value = TimeSpan.Parse(Entrada2IOS.ToString().PadRight(4, '0'));
                    }
                    else
                        Entrada2.Value = null;

                    if (Salida2IOS != null && Salida2IOS != "") {
                        if (Salida2IOS.Contains(":") == false)
                            Salida2.Value = TimeSpan.Parse(Salida2IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                        else
                            Salida2.Value = TimeSpan.Parse(Salida2IOS.ToString().PadRight(4, '0'));
                    }
                    else
                        Salida2.Value = null;
                }
            } catch (Exception Ex) {
                // A parse that throws makes the whole validation fail.
                return Task.FromResult(false);
            }
            // The result is computed synchronously and wrapped in an already completed task.
            return Task.FromResult(Entrada1.IsValid && Salida1.IsValid && Entrada2.IsValid && Salida2.IsValid);
        }
        /// <summary>
        /// Método que nos permite comprobar que la hora pasada por parámetro es correcta
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool IsValidTimeFormat(string input)
        {
            try {
                // Normalises the text the same way Validar does before parsing, so text that
                // passes here is text Validar can parse; a null input throws inside the try and
                // yields false.
                if (input.Contains(":") == false)
                    input = input.PadRight(4, '0').Insert(2, ":");
                else
                    input = input.PadRight(4, '0');

                return TimeSpan.TryParse(input, out _);
            } catch (Exception Ex) { return false; }
        }
        /// <summary>
        /// Método que nos permite dar de alta o modificar un parte
        /// </summary>
        /// <returns></returns>
        public async Task<bool> PostParte()
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            FuncionesGlobales aux = new FuncionesGlobales();
            Boolean bResult = false;

            // A save that is already running makes this call return false at once.
            if (IsBusy)
                return bResult;

            try {
                IsBusy = true;
                MensajeAccion = "Un segundo, guardando parte";
                // bNoValides is false while Validar runs, so every check applies; it is set to
                // true straight afterwards.
                bNoValides = false;
                bResult = await Validar();
                bNoValides = true;
                if (bResult == false)
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
                    return bResult;
                }

                // The login object's TextoUltimoRegistro is cleared before posting, whether or not
                // the post later succeeds.
                App.miMainPage.Login.TextoUltimoRegistro = null;

                if (Estado == Insertar)
                {
                    // The new part is stamped with the current time, the chosen date, the
                    // contract's codes and the worker from settings; the remaining literal
                    // arguments are passed as they stand.
                    Parte = new Parte(DateTime.Now, FechaParte, 0, Contrato.Empresa, Contrato.CentroxContra, Contrato.Cliente, Contrato.NombreCliente, Contrato.CentroCliente, Contrato.NombreCentroCliente, Contrato.Contrato, Contrato.CodigoxContra, App.miMainPage.SettingsService.Trabajador, 0.00, "T","N");

                    // Only the times that were entered are copied, so the others keep the values
                    // the constructor gave them.
                    if (Entrada1.Value != null)
                        Parte.Entrada1 = Entrada1.Value;

                    if (Salida1.Value != null)    
                        Parte.Salida1 = Salida1.Value;

                    if (Entrada2.Value != null)
                        Parte.Entrada2 = Entrada2.Value;

                    if (Salida2.Value != null)    
                        Parte.Salida2 = Salida2.Value;

                    Parte.Conceptos = Conceptos;

                    // Action code "I" inserts; only an exact "OK" reply counts as success, and any
                    // other reply is shown by its second hyphen-separated piece.
                    String PartePorConcepto = await _dataPresencias.PostPartePorConcepto(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Usuario.ToString(), "I", Parte);
                    if (PartePorConcepto != "OK")
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "¡No se ha podido guardar el parte! " + PartePorConcepto.Split('-')[1], "Ok");
                        bResult = false;
                    }
                    else {
                        // The Yes/No answer chooses between reloading a blank form for another
                        // part and going back; either way a successful save returns true.
                        bResult = await App.miMainPage.DisplayAlert("Información", "¡Parte guardado correctamente! ¿Quieres introducir un nuevo parte?", "Sí", "No");
                        if (bResult == true)
                        {
                            // bNoValides is true while the form reloads, so the validation checks
                            // gated on it stay off as the fields are cleared.
                            IsBusy = false;
                            bNoValides = true;
                            await CargaDatos();
                            bNoValides = false;
                        }
                        else
                            App.miMainPage.NavigationService.PopAsync();
                        bResult = true;
                    }       
                }  
                else
                {
                    // Modify copies all four times, nulls included, so a time cleared on screen is
                    // cleared in the part as well.
                    Parte.Entrada1 = Entrada1.Value;
                    Parte.Salida1 = Salida1.Value;
                    Parte.Entrada2 = Entrada2.Value;
                    Parte.Salida2 = Salida2.Value;
                    Parte.Conceptos = Conceptos;
                    // Action code "M" updates the existing part; on success the page starts
                    // navigating back without awaiting the pop.
                    String PartePorConcepto = await _dataPresencias.PostPartePorConcepto(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Usuario, "M", Parte);
                    if (PartePorConcepto != "OK") {
                        await App.miMainPage.DisplayAlert("¡Atención!", "¡No se ha podido modificar el parte! " + PartePorConcepto.Split('-')[1], "Ok");
                        bResult = false;
                    } else {
                        App.miMainPage.NavigationService.PopAsync();
                        bResult = true;
                    }
                }
            }
            catch (Exception Ex)
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "¡No se ha podido guardar el parte! " + Ex.Message, "Ok");
                bResult = false;
            }
            finally {
                // Both flags are reset on every exit, including the early return after a failed
                // validation.
                bNoValides = false;
                IsBusy = false;
            }
            return bResult;
        }
        /// <summary>
        /// Método que nos permite eliminar un parte
        /// </summary>
        /// <returns></returns>
        public async Task EliminaParte()
        {
            FuncionesGlobales aux = new FuncionesGlobales();
            if (IsBusy)
                return;

            try {
                // The user confirms before the busy flag is set, so declining leaves the view
                // state untouched.
                if (await App.miMainPage.DisplayAlert("¡Atención! Eliminar parte", "¿Seguro que quieres borrar este parte?", "Sí", "No")) { 
                    IsBusy = true;
                    MensajeAccion = "Un segundo, eliminando parte";
                    App.miMainPage.Login.TextoUltimoRegistro = null;
                    // Action code "E" deletes the part held in Parte; only an exact "OK" reply
                    // sets SolicitudEnviada, which is how success is exposed to the view.
                    String PartePorConcepto = await _dataPresencias.PostPartePorConcepto(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Usuario, "E", Parte);
                    if (PartePorConcepto != "OK") {
                        await App.miMainPage.DisplayAlert("Atención", PartePorConcepto.Split('-')[1], "Aceptar");
                    } else
                        SolicitudEnviada = true;
                }
            }
            catch (Exception Ex)
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "¡No se ha podido eliminar el parte! " + Ex.Message, "Ok");
            }
            finally
            {
                IsBusy = false;
            }      
        }
        #endregion

        #region Comandos Override

        /// <summary>
        /// The toolkit also exposes this as a command; it validates the first pair and then always
        /// continues with the second.
        /// </summary>
        [RelayCommand]
        void ValidateFechas1() {
            try
            {
                // Both fields start valid with empty texts, so messages from an earlier run do not
                // linger.
                Entrada1.IsValid = true;
                Entrada1.Error = "";
                Entrada1.HelpText = "";
                Salida1.IsValid = true;
                Salida1.Error = "";
                Salida1.HelpText = "";
                //Comprobamos las fechas
                if ((Entrada1.Value == null && bNoValides == false && Device.RuntimePlatform == "Android") ||
                    (bNoValides == false && Device.RuntimePlatform == "iOS" && (string.IsNullOrEmpty(Entrada1IOS))))
                {
                    // First entry missing: on Android the value is null, on iOS the text is empty;
                    // neither test applies while bNoValides is true or on any other platform.
                    Entrada1.IsValid = false;
                    Entrada1.Error = "Entrada 1, obligatoria";
                    Entrada1.HelpText = "Pulsa el icono para ver más detalles";
                }         
                else if ((bNoValides == false && Device.RuntimePlatform == "iOS" && IsValidTimeFormat(Entrada1IOS.ToString()) == false))
                {
                    // Only iOS checks the format here, because on Android the field already holds
                    // a TimeSpan.
                    Entrada1.IsValid = false;
                    Entrada1.Error = "Entrada 1, no válida";
                    Entrada1.HelpText = "Pulsa el icono para ver más detalles";
                }
                if ((Salida1.Value == null && bNoValides == false && Device.RuntimePlatform == "Android") ||
                    (bNoValides == false && Device.RuntimePlatform == "iOS" && (string.IsNullOrEmpty(Salida1IOS))))
                {
                    // Salida1 follows the same required-then-format rules as Entrada1.
                    Salida1.IsValid = false;
                    Salida1.Error = "Salida 1, obligatoria";
                    Salida1.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if ((bNoValides == false && Device.RuntimePlatform == "iOS" && IsValidTimeFormat(Salida1IOS.ToString()) == false))
                {
                    Salida1.IsValid = false;
                    Salida1.Error = "Salida 1, no válida";
                    Salida1.HelpText = "Pulsa el icono para ver más detalles";
                }

                // The second pair is checked after the first one on every run, since its order
                // checks read Salida1.
                ValidateFechas2();

            }
            catch (Exception Ex)
            { }
        }
        /// <summary>
        /// Método que valida el segundo horario de la jornada
        /// </summary>
        [RelayCommand]  
        void ValidateFechas2(){
            try {
                Entrada2.IsValid = true;
                Entrada2.Error = "";
                Entrada2.HelpText = "";
                Salida2.IsValid = true;
                Salida2.Error = "";
                Salida2.HelpText = "";
                // The second pair is optional: when both of its fields are empty nothing is
                // flagged, but once either is filled both become required.
                if ((Device.RuntimePlatform == "Android" && (Entrada2.Value != null || Salida2.Value != null)) ||
                    (Device.RuntimePlatform == "iOS" && (!string.IsNullOrEmpty(Entrada2IOS) || (!string.IsNullOrEmpty(Salida2IOS)))))
                { //Podemos tener rellena una parte, evitamos la de parte vacía
                    if ((Device.RuntimePlatform == "Android" && Entrada2.Value == null)
                        || (Device.RuntimePlatform == "iOS" && string.IsNullOrEmpty(Entrada2IOS)))
                    {
                        // Unlike the first pair, this required test for Entrada2 ignores
                        // bNoValides.
                        Entrada2.IsValid = false;
                        Entrada2.Error = "Entrada 2, no válida";
                        Entrada2.HelpText = "Pulsa el icono para ver más detalles";
                    }                  
                    else if (Device.RuntimePlatform == "Android" && (Entrada2.Value < Salida1.Value))
                    {
                        // On Android the second entry may not be earlier than the first exit,
                        // while equal times pass; for example, an exit at 13:00 followed by an
                        // entry at 12:30 fails. A null Salida1 makes the comparison false, so it
                        // passes.
                        Entrada2.IsValid = false;
                        Entrada2.Error = "Salida 1 < Entrada 2";
                        Entrada2.HelpText = "Pulsa el icono para ver más detalles";
                    }
                    else if ((bNoValides == false && Device.RuntimePlatform == "iOS" && IsValidTimeFormat(Entrada2IOS.ToString()) == false))
                    {
                        Entrada2.IsValid = false;
                        Entrada2.Error = "Entrada 2, no válida";
                        Entrada2.HelpText = "Pulsa el icono para ver más detalles";
                    }
                    else if (bNoValides == false && Device.RuntimePlatform == "iOS" && string.IsNullOrEmpty(Entrada2IOS) == false)
                    {   
                        // On iOS the order check parses both texts padded to four characters and
                        // compares the results, and it applies only while bNoValides is false.
                        if (TimeSpan.Parse(Entrada2IOS.PadRight(4,'0')) < TimeSpan.Parse(Salida1IOS.PadRight(4,'0')))
                        {
                            Entrada2.IsValid = false;
                            Entrada2.Error = "Salida 1 < Entrada 2";
                            Entrada2.HelpText = "Pulsa el icono para ver más detalles";
                        }
                    }                        

                    if ((Device.RuntimePlatform == "Android" && Salida2.Value == null)
                        || (Device.RuntimePlatform == "iOS" && string.IsNullOrEmpty(Salida2IOS))) {
                        // Salida2 is required once the second pair is in use; on iOS its format is
                        // then checked too, while bNoValides is false.
                        Salida2.IsValid = false;
                        Salida2.Error = "Salida 2, no válida";
                        Salida2.HelpText = "Pulsa el icono para ver más detalles";
                    }
                    else if ((bNoValides == false && Device.RuntimePlatform == "iOS" && IsValidTimeFormat(Salida2IOS.ToString()) == false))
                    {
                        Salida2.IsValid = false;
                        Salida2.Error = "Salida 2, no válida";
                        Salida2.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception Ex)
            {}
        }
        #endregion
    }
}
