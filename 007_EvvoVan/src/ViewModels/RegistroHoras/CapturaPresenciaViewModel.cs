using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using System.ComponentModel.DataAnnotations;
using EvvoVan.Services.Data;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Layouts;
using System.Collections.ObjectModel;
using System.Threading;
using DevExpress.Maui.Editors;
using DevExpress.Maui.Core;
using Microsoft.Maui.Graphics;
using EvvoVan.Helpers;
using EvvoVan.Platforms;
using Microsoft.Maui.ApplicationModel;
using System.Diagnostics.CodeAnalysis;

namespace EvvoVan.ViewModels.RegistroHoras;

public partial class CapturaPresenciaViewModel : ViewModelBase
{
    public ContratoActivo Contrato;

    public Action CheckDiscrepanciasActivo;
    
    private IDataPresencias _dataPresencias;

    /// <summary>
    /// bNoValides suspends the mandatory and format checks while the form is being reset.
    /// bPermitePortalSinPresencias, from the server, disables them for that client centre.
    /// </summary>
    private bool bNoValides = false, bPermitePortalSinPresencias = false;

    /// <summary>
    /// These are the two values Estado takes: 1 for a new record and 2 for editing an existing one.
    /// </summary>
    public static int Insertar = 1, Modificar = 2;

    public int Estado;

    [ObservableProperty]
    private Parte parte;

    [ObservableProperty]
    private string mensajeAccion = "Un segundo...";

    public CapturaPresenciaViewModel(IDataPresencias dataPresencias)
	{
            try
            {
                _dataPresencias = dataPresencias;

                SolicitudEnviada = false;

            }
            catch (Exception)
            {
            }

	}


    public async Task CargaDatos()
    {
        // This guard prevents overlapping loads. The flag is cleared in the finally block,
        // including on the early "KO" return.
        if (IsBusyInicial)
        {
            return;
        }

        try
        {
            IsBusyInicial = true;

            MensajeAccion = "Un segundo, obteniendo datos";

            // Insert mode works from the selected contract and a fresh form. Edit mode works from
            // the existing record in Parte, so whichever one the mode needs must be set before
            // this call.
            if (Estado == CapturaPresenciaViewModel.Insertar)
            {
                var bResultPes1 = await _dataPresencias.PermitePortalSinPresencias(App.miMainPage.SettingsService.BBDD.ToString(), Contrato.Empresa, Contrato.CentroxContra, Contrato.Cliente, Contrato.CentroCliente);
                bPermitePortalSinPresencias = bResultPes1 == "OK";

                // A new record can be dated from the server-provided minimum up to today. MinDate
                // expects bResult to be a date string whenever it does not contain "KO".
                MaxDate = DateTime.Now.Date;

                var bResult = await _dataPresencias.GetFechaMinimaPartes(App.miMainPage.SettingsService.BBDD.ToString(), Contrato.Empresa, Contrato.CentroxContra, Contrato.Cliente, Contrato.CentroCliente, Contrato.Contrato);

                // A "KO" response stops the load before the dates and concepts are set. The text
                // after the first dash is shown.
                if (bResult.Contains("KO"))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "Se ha producido un imprevisto: " + bResult.Split('-')[1], "Ok");
                    return;
                }

                MinDate = Convert.ToDateTime(bResult).Date;
                FechaParte = DateTime.Now.Date;
                NombreCliente = Contrato.NombreCliente;
                NombreCentroCliente = Contrato.NombreCentroCliente;

                HayDiscrepancia = false;
                HayHorario2 = false;
                HayHorario3 = false;
                HayHorario4 = false;

                Discrepancia = null;

                Entrada1.Value = null;
                Salida1.Value = null;
                Entrada2.Value = null;
                Salida2.Value = null;
                Entrada3.Value = null;
                Salida3.Value = null;
                Entrada4.Value = null;
                Salida4.Value = null;

                Entrada1IOS = null;
                Salida1IOS = null;
                Entrada2IOS = null;
                Salida2IOS = null;
                Entrada3IOS = null;
                Salida3IOS = null;
                Entrada4IOS = null;
                Salida4IOS = null;

                // The new record uses the contract's concept catalogue, with no record or worker
                // keys.
                await CargaConceptos(App.miMainPage.SettingsService.BBDD.ToString(), Contrato.Empresa, Contrato.CentroxContra, Contrato.Cliente);
            }
            else
            {
                var bResultPes = await _dataPresencias.PermitePortalSinPresencias(App.miMainPage.SettingsService.BBDD.ToString(), Parte.Empresa, Parte.Centro, Parte.Cliente, Parte.CentroCliente);
                bPermitePortalSinPresencias = bResultPes == "OK";

                FechaParte = Parte.FechaParte;
                // When editing, the minimum and maximum are both pinned to the record's date,
                // which locks the date picker to that day.
                MaxDate = Parte.FechaParte;
                MinDate = Parte.FechaParte;
                NombreCliente = Parte.NombreCliente;
                NombreCentroCliente = Parte.NombreCentroCliente;
                HayDiscrepancia = Parte.HayDiscrepancia;
                // This keeps whether the record was loaded with a discrepancy, separate from
                // HayDiscrepancia, which the view may change.
                CargaInicialConDiscrepancia = HayDiscrepancia;

                // The *Inicial fields keep the loaded times so they can be compared with the
                // edited ones later.
                Entrada1Inicial = Entrada1.Value = Parte.Entrada1;
                Salida1Inicial = Salida1.Value = Parte.Salida1;
                Entrada2Inicial = Entrada2.Value = Parte.Entrada2;
                Salida2Inicial = Salida2.Value = Parte.Salida2;
                // Extra ranges are shown based only on whether their entry exists.
                HayHorario2 = Parte.Entrada2 != null;
                Entrada3Inicial = Entrada3.Value = Parte.Entrada3;
                Salida3Inicial = Salida3.Value = Parte.Salida3;
                HayHorario3 = Parte.Entrada3 != null;
                Entrada4Inicial = Entrada4.Value = Parte.Entrada4;
                Salida4Inicial = Salida4.Value = Parte.Salida4;

                //para IOS
                Entrada1IOS = Entrada1.Value?.ToString(strFormatoHora).Replace(":", "");
                Salida1IOS = Salida1.Value?.ToString(strFormatoHora).Replace(":", "");
                Entrada2IOS = Entrada2.Value?.ToString(strFormatoHora).Replace(":", "");
                Salida2IOS = Salida2.Value?.ToString(strFormatoHora).Replace(":", "");
                Entrada3IOS = Entrada3.Value?.ToString(strFormatoHora).Replace(":", "");
                Salida3IOS = Salida3.Value?.ToString(strFormatoHora).Replace(":", "");
                Entrada4IOS = Entrada4.Value?.ToString(strFormatoHora).Replace(":", "");
                Salida4IOS = Salida4.Value?.ToString(strFormatoHora).Replace(":", "");

                HayHorario4 = Parte.Entrada4 != null;

                await CargaConceptos(App.miMainPage.SettingsService.BBDD.ToString(), Parte.Empresa, Parte.Centro, Parte.Cliente, Parte.CentroCliente, Parte.Trabajador, Parte.Codigo, Parte.HayDiscrepancia);

                await CargaDiscrepancia(App.miMainPage.SettingsService.BBDD.ToString(), Parte.Empresa, Parte.Centro, Parte.Cliente, Parte.CentroCliente, Parte.Trabajador, Parte.Codigo, Parte.HayDiscrepancia);
            }

            // The concept grids are rebuilt after both load branches. Both grid fields must be
            // assigned before CargaDatos() runs.
            CreaGridConceptos(Conceptos);

            CreaGridOtrosConceptos(OtrosConceptos);

            //Si viene de editar y hay discrepancia se lanza este evento para marcar las entradas/salidas que pueden cambiar
            if(Estado == CapturaPresenciaViewModel.Modificar && HayDiscrepancia)
                CheckDiscrepanciasActivo();
        }
        catch (Exception ex)
        {
            await App.miMainPage.DisplayAlert("¡Atención!", "Se ha producido un imprevisto al obtener el parte: " + ex.Message, "Ok");
        }
        finally
        {
            IsBusyInicial = false;
        }
    }

    /// <summary>
    /// Server errors come back as a single item whose Mensaje contains "KO". In that case the lists
    /// stay empty, since they were cleared first, and the text after the first dash is shown.
    /// </summary>
    private async Task CargaConceptos(string BBDD, int Empresa, int Centro, int Cliente)
    {
        try
        {
            if (Conceptos != null)
                Conceptos.Clear();

            if (OtrosConceptos != null)
                OtrosConceptos.Clear();

            // The main concepts and the "other" concepts are fetched separately, so one can fail
            // while the other still loads.
            ObservableCollection<Concepto> conceptos = await _dataPresencias.GetConceptosPresencia(BBDD, Empresa, Centro, Cliente);

            if (conceptos.Count > 0)
            {
                if (conceptos[0].Mensaje != null && conceptos[0].Mensaje.Contains("KO"))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido obtener los conceptos: " + conceptos[0].Mensaje.Split('-')[1], "Ok");

                    if (conceptos != null)
                        conceptos.Clear();
                }
                else
                    Conceptos = conceptos.ToList();

            }

            ObservableCollection<Concepto> otrosconceptos = await _dataPresencias.GetOtrosConceptos(BBDD, Empresa, Centro, Cliente);

            if (otrosconceptos.Count > 0)
            {
                if (otrosconceptos[0].Mensaje != null && otrosconceptos[0].Mensaje.Contains("KO"))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido obtener otros conceptos: " + otrosconceptos[0].Mensaje.Split('-')[1], "Ok");

                    if (otrosconceptos != null)
                        otrosconceptos.Clear();
                }
                else
                    OtrosConceptos = otrosconceptos.ToList();

            }
        }
        catch (Exception)
        {
            if (Conceptos != null)
                Conceptos.Clear();

            if (OtrosConceptos != null)
                OtrosConceptos.Clear();
        }
    }

    //Parte con discrepancia
    private async Task CargaConceptos(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int CodParte, bool HayDiscrepancia)
    {
        try
        {
            if (Conceptos != null)
                Conceptos.Clear();

            if (OtrosConceptos != null)
                OtrosConceptos.Clear();

            ObservableCollection<Concepto> conceptos = await _dataPresencias.GetConceptosPresenciaXParte(BBDD, Empresa, Centro, Cliente, CentroCliente, Trabajador, CodParte, HayDiscrepancia);

            if (conceptos.Count > 0)
            {
                if (conceptos[0].Mensaje != null && conceptos[0].Mensaje.Contains("KO"))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido obtener los conceptos: " + conceptos[0].Mensaje.Split('-')[1], "Ok");

                    if (conceptos != null)
                        conceptos.Clear();
                }
                else
                    Conceptos = conceptos.ToList();

            }

            ObservableCollection<Concepto> otrosconceptos = await _dataPresencias.GetOtrosConceptosXParte(BBDD, Empresa, Centro, Cliente, CodParte);

            if (otrosconceptos.Count > 0)
            {
                if (otrosconceptos[0].Mensaje != null && otrosconceptos[0].Mensaje.Contains("KO"))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido obtener otros conceptos: " + otrosconceptos[0].Mensaje.Split('-')[1], "Ok");

                    if (otrosconceptos != null)
                        otrosconceptos.Clear();
                }
                else
                    OtrosConceptos = otrosconceptos.ToList();

            }
        }
        catch (Exception)
        {
            if (Conceptos != null)
                Conceptos.Clear();

            if (OtrosConceptos != null)
                OtrosConceptos.Clear();
        }
    }

    /// <summary>
    /// Discrepancy details are requested only when the record is flagged. A "KO" reply leaves
    /// Discrepancia null.
    /// </summary>
    private async Task CargaDiscrepancia(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int CodParte, bool HayDiscrepancia)
    {
        try
        {
            Discrepancia = null;

            if (HayDiscrepancia)
            {
                Discrepancia bResult = await _dataPresencias.GetDiscrepanciaXParte(BBDD, Empresa, Centro, Cliente, CentroCliente, Trabajador, CodParte);

                if (bResult.Mensaje != null && bResult.Mensaje.Contains("KO"))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "Se ha producido un impreviso al cargar las discrepancias: " + bResult.Mensaje.Split('-')[1], "Ok");

                    bResult = null;
                }

                Discrepancia = bResult;
            }
        }
        catch (Exception ex)
        {
            await App.miMainPage.DisplayAlert("¡Atención!", "Se ha producido un impreviso al cargar las discrepancias: " + ex.Message, "Ok");
        }
    }

    /// <summary>
    /// Concepts are laid out two per row, skipping those marked OmiteEnPartes. The column comes
    /// from the count of shown concepts, so skipped ones leave no gaps. For example, with five
    /// shown concepts, rows 0 to 2 hold 2, 2 and 1 editors.
    /// </summary>
    public void CreaGridConceptos(List<Concepto> conceptos)
    {
        // The row starts at -1 so the first increment places the first editor in row 0.
        int iPosRow = -1;
        int iPosCol;
        int iRecorreConceptos = 0;
        int iNumConceptos = 0;

        try
        {
            gridConceptos.Children.Clear();
            gridConceptos.RowDefinitions.Clear();
            gridConceptos.ColumnDefinitions.Clear();

            foreach (var concepto in conceptos)
            {
                if (!concepto.OmiteEnPartes)
                {
                    if (iNumConceptos % 2 == 0)
                    {
                        gridConceptos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                        iPosRow++;
                        iPosCol = 0;
                    }
                    else
                    {
                        iPosCol = 1;
                    }

                    // This depends on the order of the app's merged dictionaries: index 1 must
                    // hold "NumericEditStyle" and index 0 must hold "Blue300Accent".
                    var resourceDictionaryCabecera = Application.Current.Resources.MergedDictionaries.ElementAt(1);
                    var resourceDictionary = Application.Current.Resources.MergedDictionaries.ElementAt(0);

                    NumericEdit edicion = new NumericEdit()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Style = (Style)resourceDictionaryCabecera["NumericEditStyle"],
                        TextFontSize = 14,
                        LabelFontSize = Device.RuntimePlatform == "iOS" ? 10 : 13,
                        ClearIconVisibility = IconVisibility.Auto,
                        ClearIconColor = (Color)resourceDictionary["Blue300Accent"],
                        Margin = new Thickness(15, 5),
                        IsLabelFloating = false,
                        LabelText = concepto.Nombre,
                        PlaceholderText = "0,00",
                        DisplayFormat = "n2",
                        MaxValue = new decimal(99.99),
                        MinValue = new decimal(0.00),
                        SelectValueOnFocus = true,
                        Value = Convert.ToDecimal(concepto.Cantidad > 0 ? concepto.Cantidad : 0.00),
                    };

                    gridConceptos.Add(edicion, iPosCol, iPosRow);

                    iNumConceptos++;
                }
                iRecorreConceptos++;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Here every concept is laid out, none is skipped, and the upper limit is 9999.99.
    /// </summary>
    public void CreaGridOtrosConceptos(List<Concepto> conceptos)
    {
        int iPosRow = -1;
        int iPosCol;
        int iRecorreConceptos = 0;

        try
        {
            gridOtrosConceptos.Children.Clear();
            gridOtrosConceptos.RowDefinitions.Clear();
            gridOtrosConceptos.ColumnDefinitions.Clear();

            foreach (var concepto in conceptos)
            {
                if (iRecorreConceptos % 2 == 0)
                {
                    gridOtrosConceptos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                    iPosRow++;
                    iPosCol = 0;
                }
                else
                {
                    iPosCol = 1;
                }

                var resourceDictionaryCabecera = Application.Current.Resources.MergedDictionaries.ElementAt(1);
                var resourceDictionary = Application.Current.Resources.MergedDictionaries.ElementAt(0);

                NumericEdit edicion = new NumericEdit()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Style = (Style)resourceDictionaryCabecera["NumericEditStyle"],
                    TextFontSize = 14,
                    LabelFontSize = Device.RuntimePlatform == "iOS" ? 10 : 13,
                    ClearIconVisibility = IconVisibility.Auto,
                    ClearIconColor = (Color)resourceDictionary["Blue300Accent"],
                    Margin = new Thickness(15, 5),
                    IsLabelFloating = false,
                    LabelText = concepto.Nombre,
                    PlaceholderText = "0,00",
                    DisplayFormat = "n2",
                    MaxValue = new decimal(9999.99),
                    MinValue = new decimal(0.00),
                    SelectValueOnFocus = true,
                    Value = Convert.ToDecimal(concepto.Cantidad > 0 ? concepto.Cantidad : 0.00),
                };

                gridOtrosConceptos.Add(edicion, iPosCol, iPosRow);

                iRecorreConceptos++;

            }

            // The section is shown whenever any item came back, since no item here is skipped.
            HayOtrosConceptos = conceptos.Count > 0;

        }
        catch (Exception)
        {
        }
    }

    [ObservableProperty]
    private Models.Discrepancia discrepancia = new Models.Discrepancia();

    /// <summary>
    /// This accepts "HHmm" or "H:mm"-style text and pads it on the right with zeros before parsing.
    /// For example, "0830" becomes "08:30", "12" becomes "1200" and then "12:00", and "8:3" becomes
    /// "8:30". A single digit such as "8" becomes "80:00", which fails to parse. A null input
    /// throws and is reported as false.
    /// </summary>
    public bool IsValidTimeFormat(string input)
    {
        try
        {
            TimeSpan dummyOutput;

            if (!input.Contains(":"))
            {
                input = input.PadRight(4, '0').Insert(2, ":");
            }
            else
            {
                input = input.PadRight(4, '0');
            }

            return TimeSpan.TryParse(input, out dummyOutput);
        }
        catch (Exception)
        {
            return false;
        }
    }

    [ObservableProperty]
    private ValidatableObject<TimeSpan?> entrada1 = new ValidatableObject<TimeSpan?>();

    [ObservableProperty]
    private ValidatableObject<TimeSpan?> salida1 = new ValidatableObject<TimeSpan?>();

    [ObservableProperty]
    private ValidatableObject<TimeSpan?> entrada2 = new ValidatableObject<TimeSpan?>();

    [ObservableProperty]
    private ValidatableObject<TimeSpan?> salida2 = new ValidatableObject<TimeSpan?>();

    [ObservableProperty]
    private ValidatableObject<TimeSpan?> entrada3 = new ValidatableObject<TimeSpan?>();

    [ObservableProperty]
    private ValidatableObject<TimeSpan?> salida3 = new ValidatableObject<TimeSpan?>();

    [ObservableProperty]
    private ValidatableObject<TimeSpan?> entrada4 = new ValidatableObject<TimeSpan?>();

    [ObservableProperty]
    private ValidatableObject<TimeSpan?> salida4 = new ValidatableObject<TimeSpan?>();

    #region Guarda valores iniciales

    public TimeSpan? Entrada1Inicial;
    public TimeSpan? Entrada2Inicial;
    public TimeSpan? Entrada3Inicial;
    public TimeSpan? Entrada4Inicial;

    public TimeSpan? Salida1Inicial;
    public TimeSpan? Salida2Inicial;
    public TimeSpan? Salida3Inicial;
    public TimeSpan? Salida4Inicial;

    #endregion

    [ObservableProperty]
    private string entrada1IOS;

    [ObservableProperty]
    private string salida1IOS;

    [ObservableProperty]
    private string entrada2IOS;

    [ObservableProperty]
    private string salida2IOS;

    [ObservableProperty]
    private string entrada3IOS;

    [ObservableProperty]
    private string salida3IOS;

    [ObservableProperty]
    private string entrada4IOS;

    [ObservableProperty]
    private string salida4IOS;

    [ObservableProperty]
    private DateTime maxDate;

    [ObservableProperty]
    private DateTime minDate;

    [ObservableProperty]
    private bool hayDiscrepancia;

    [ObservableProperty]
    private bool cargaInicialConDiscrepancia;

    [ObservableProperty]
    private bool permiteModificar;

    [ObservableProperty]
    private bool hayHorario2;
    [ObservableProperty]
    private bool hayHorario3;
    [ObservableProperty]
    private bool hayHorario4;

    [ObservableProperty]
    private bool isBusyInicial;

    [RelayCommand]
    private void ValidateFechas1()
    {
        try
        {
            Entrada1.IsValid = true;
            Entrada1.Error = "";
            Entrada1.HelpText = "";
            Salida1.IsValid = true;
            Salida1.Error = "";
            Salida1.HelpText = "";

            // The first range is mandatory unless the portal allows records without attendance or
            // validation is suspended. Android checks the picker value, while iOS checks the typed
            // text.
            if (!bPermitePortalSinPresencias && (!bNoValides && (Entrada1.Value == null && Device.RuntimePlatform == "Android") || !bNoValides && Device.RuntimePlatform == "iOS" && string.IsNullOrEmpty(Entrada1IOS)))
            {
                Entrada1.IsValid = false;
                Entrada1.Error = "Entrada 1, obligatoria";
                Entrada1.HelpText = "Pulsa el icono para ver más detalles";
            }
            else if (!bPermitePortalSinPresencias && (!bNoValides && Device.RuntimePlatform == "iOS" && !IsValidTimeFormat(Entrada1IOS.ToString())))
            {
                Entrada1.IsValid = false;
                Entrada1.Error = "Entrada 1, no válida";
                Entrada1.HelpText = "Pulsa el icono para ver más detalles";
            }

            if (!bPermitePortalSinPresencias && (!bNoValides && (Salida1.Value == null && Device.RuntimePlatform == "Android") || !bNoValides && Device.RuntimePlatform == "iOS" && string.IsNullOrEmpty(Salida1IOS)))
            {
                Salida1.IsValid = false;
                Salida1.Error = "Salida 1, obligatoria";
                Salida1.HelpText = "Pulsa el icono para ver más detalles";
            }
            else if (!bPermitePortalSinPresencias && (!bNoValides && Device.RuntimePlatform == "iOS" && !IsValidTimeFormat(Salida1IOS.ToString())))
            {
                Salida1.IsValid = false;
                Salida1.Error = "Salida 1, no válida";
                Salida1.HelpText = "Pulsa el icono para ver más detalles";
            }

            // The ranges are validated as a chain. A later range is checked only when the previous
            // one has content, because ValidateFechas2/3 call the next step only inside their
            // "range in use" branch.
            ValidateFechas2();
        }
        catch (Exception)
        {
        }
    }

    [RelayCommand]
    private void ValidateFechas2()
    {
        try
        {
            Entrada2.IsValid = true;
            Entrada2.Error = "";
            Entrada2.HelpText = "";
            Salida2.IsValid = true;
            Salida2.Error = "";
            Salida2.HelpText = "";

            // A range counts as in use as soon as either its entry or its exit has content, and
            // then both become required.
            if ((Device.RuntimePlatform == "Android" && (Entrada2.Value != null || Salida2.Value != null)) || (Device.RuntimePlatform == "iOS" && (!string.IsNullOrEmpty(Entrada2IOS) || !string.IsNullOrEmpty(Salida2IOS))))
            {
                if ((Device.RuntimePlatform == "Android" && Entrada2.Value == null) || (Device.RuntimePlatform == "iOS" && string.IsNullOrEmpty(Entrada2IOS)))
                {
                    Entrada2.IsValid = false;
                    Entrada2.Error = "Entrada 2, no válida";
                    Entrada2.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (Device.RuntimePlatform == "Android" && Entrada2.Value < Salida1.Value)
                {
                    Entrada2.IsValid = false;
                    Entrada2.Error = "Salida 1 < Entrada 2";
                    Entrada2.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (!bPermitePortalSinPresencias && (!bNoValides && Device.RuntimePlatform == "iOS" && !IsValidTimeFormat(Entrada2IOS.ToString())))
                {
                    Entrada2.IsValid = false;
                    Entrada2.Error = "Entrada 2, no válida";
                    Entrada2.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (!bPermitePortalSinPresencias && (!bNoValides && Device.RuntimePlatform == "iOS" && !string.IsNullOrEmpty(Entrada2IOS) && TimeSpan.Parse(Entrada2IOS.PadRight(4, '0')) < TimeSpan.Parse(Salida1IOS.PadRight(4, '0'))))
                {
                    Entrada2.IsValid = false;
                    Entrada2.Error = "Salida 1 < Entrada 2";
                    Entrada2.HelpText = "Pulsa el icono para ver más detalles";
                }

                if ((Device.RuntimePlatform == "Android" && Salida2.Value == null) || (Device.RuntimePlatform == "iOS" && string.IsNullOrEmpty(Salida2IOS)))
                {
                    Salida2.IsValid = false;
                    Salida2.Error = "Salida 2, no válida";
                    Salida2.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (!bPermitePortalSinPresencias && (!bNoValides && Device.RuntimePlatform == "iOS" && !IsValidTimeFormat(Salida2IOS.ToString())))
                {
                    Salida2.IsValid = false;
                    Salida2.Error = "Salida 2, no válida";
                    Salida2.HelpText = "Pulsa el icono para ver más detalles";
                }

                ValidateFechas3();
            }
        }
        catch (Exception)
        {
        }
    }

    [RelayCommand]
    private void ValidateFechas3()
    {
        try
        {
            Entrada3.IsValid = true;
            Entrada3.Error = "";
            Entrada3.HelpText = "";
            Salida3.IsValid = true;
            Salida3.Error = "";
            Salida3.HelpText = "";

            if ((Device.RuntimePlatform == "Android" && (Entrada3.Value != null || Salida3.Value != null)) || (Device.RuntimePlatform == "iOS" && (!string.IsNullOrEmpty(Entrada3IOS) || !string.IsNullOrEmpty(Salida3IOS))))
            {
                if ((Device.RuntimePlatform == "Android" && Entrada3.Value == null) || (Device.RuntimePlatform == "iOS" && string.IsNullOrEmpty(Entrada3IOS)))
                {
                    Entrada3.IsValid = false;
                    Entrada3.Error = "Entrada 3, no válida";
                    Entrada3.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (Device.RuntimePlatform == "Android" && Entrada3.Value < Salida2.Value)
                {
                    Entrada3.IsValid = false;
                    Entrada3.Error = "Salida 2 < Entrada 3";
                    Entrada3.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (!bPermitePortalSinPresencias && (!bNoValides && Device.RuntimePlatform == "iOS" && !IsValidTimeFormat(Entrada3IOS.ToString())))
                {
                    Entrada3.IsValid = false;
                    Entrada3.Error = "Entrada 3, no válida";
                    Entrada3.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (!bPermitePortalSinPresencias && (!bNoValides && !string.IsNullOrEmpty(Entrada3IOS) && Device.RuntimePlatform == "iOS" && TimeSpan.Parse(Entrada3IOS.PadRight(4, '0')) < TimeSpan.Parse(Salida2IOS.PadRight(4, '0'))))
                {
                    Entrada3.IsValid = false;
                    Entrada3.Error = "Salida 2 < Entrada 3";
                    Entrada3.HelpText = "Pulsa el icono para ver más detalles";
                }

                if ((Device.RuntimePlatform == "Android" && Salida3.Value == null) || (Device.RuntimePlatform == "iOS" && string.IsNullOrEmpty(Salida3IOS)))
                {
                    Salida3.IsValid = false;
                    Salida3.Error = "Salida 3, no válida";
                    Salida3.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (!bPermitePortalSinPresencias && (!bNoValides && Device.RuntimePlatform == "iOS" && !IsValidTimeFormat(Salida3IOS.ToString())))
                {
                    Salida3.IsValid = false;
                    Salida3.Error = "Salida 3, no válida";
                    Salida3.HelpText = "Pulsa el icono para ver más detalles";
                }

                ValidateFechas4();
            }
        }
        catch (Exception)
        {
        }
    }

    [RelayCommand]
    private void ValidateFechas4()
    {
        try
        {
            Entrada4.IsValid = true;
            Entrada4.Error = "";
            Entrada4.HelpText = "";
            Salida4.IsValid = true;
            Salida4.Error = "";
            Salida4.HelpText = "";

            if ((Device.RuntimePlatform == "Android" && (Entrada4.Value != null || Salida4.Value != null)) || (Device.RuntimePlatform == "iOS" && (!string.IsNullOrEmpty(Entrada4IOS) || !string.IsNullOrEmpty(Salida4IOS))))
            {
                if ((Device.RuntimePlatform == "Android" && Entrada4.Value == null) || (Device.RuntimePlatform == "iOS" && string.IsNullOrEmpty(Entrada4IOS)))
                {
                    Entrada4.IsValid = false;
                    Entrada4.Error = "Entrada 4, no válida";
                    Entrada4.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (Device.RuntimePlatform == "Android" && Entrada4.Value < Salida3.Value)
                {
                    Entrada4.IsValid = false;
                    Entrada4.Error = "Salida 3 < Entrada 4";
                    Entrada4.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (!bPermitePortalSinPresencias && (!bNoValides && Device.RuntimePlatform == "iOS" && !IsValidTimeFormat(Entrada4IOS.ToString())))
                {
                    Entrada4.IsValid = false;
                    Entrada4.Error = "Entrada 4, no válida";
                    Entrada4.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (!bPermitePortalSinPresencias && (!bNoValides && Device.RuntimePlatform == "iOS" && !string.IsNullOrEmpty(Entrada4IOS) && TimeSpan.Parse(Entrada4IOS.PadRight(4, '0')) < TimeSpan.Parse(Salida3IOS.PadRight(4, '0'))))
                {
                    Entrada4.IsValid = false;
                    Entrada4.Error = "Salida 3 < Entrada 4";
                    Entrada4.HelpText = "Pulsa el icono para ver más detalles";
                }

                if ((Device.RuntimePlatform == "Android" && Salida4.Value == null) || (Device.RuntimePlatform == "iOS" && string.IsNullOrEmpty(Salida4IOS)))
                {
                    Salida4.IsValid = false;
                    Salida4.Error = "Salida 4, no válida";
                    Salida4.HelpText = "Pulsa el icono para ver más detalles";
                }
                else if (!bPermitePortalSinPresencias && (!bNoValides && Device.RuntimePlatform == "iOS" && !IsValidTimeFormat(Salida4IOS.ToString())))
                {
                    Salida4.IsValid = false;
                    Salida4.Error = "Salida 4, no válida";
                    Salida4.HelpText = "Pulsa el icono para ver más detalles";
                }
            }
        }
        catch (Exception)
        {
        }
    }

    [ObservableProperty]
    private List<Concepto> conceptos = new List<Concepto>();
    [ObservableProperty]
    private List<Concepto> otrosConceptos = new List<Concepto>();
    
    [ObservableProperty]
    private DateTime fechaParte;

    [ObservableProperty]
    private string nombreCliente;

    [ObservableProperty]
    private string nombreCentroCliente;

    public Grid gridConceptos;

    public Grid gridOtrosConceptos;

    public bool SoloUnContrato;

    [ObservableProperty]
    private bool hayOtrosConceptos;

    /// <summary>
    /// Función que permite validar las entradas del viewmodel
    /// </summary>
    public Task<bool> Validar()
    {
        try
        {
            // ValidateFechas1() cascades through the later ranges, so this one call refreshes
            // every IsValid flag that is read below.
            ValidateFechas1();

            // The iOS text is copied into the TimeSpan values only when every field is valid.
            // Android already binds the TimeSpan values directly.
            if (this.Entrada1.IsValid
                &&
                this.Salida1.IsValid
                &&
                this.Entrada2.IsValid
                &&
                this.Salida2.IsValid
                &&
                this.Entrada3.IsValid
                &
                this.Salida3.IsValid
                &&
                this.Entrada4.IsValid
                &&
                this.Salida4.IsValid
                &&
                Device.RuntimePlatform == "iOS")
            {

                // An empty text field clears the value, which keeps a deleted time from being
                // saved as its old value. Text without a colon gets one inserted after two digits,
                // for example "1745" becomes "17:45".
                if (Entrada1IOS != null && Entrada1IOS != "")
                    if (!Entrada1IOS.Contains(":"))
                        this.Entrada1.Value = TimeSpan.Parse(Entrada1IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                    else
                        this.Entrada1.Value = TimeSpan.Parse(Entrada1IOS.ToString().PadRight(4, '0'));
                else
                    this.Entrada1.Value = null;

                if (Salida1IOS != null && Salida1IOS != "")
                    if (!Salida1IOS.Contains(":"))
                        this.Salida1.Value = TimeSpan.Parse(Salida1IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                    else
                        this.Salida1.Value = TimeSpan.Parse(Salida1IOS.ToString().PadRight(4, '0'));
                else
                    this.Salida1.Value = null;

                if (Entrada2IOS != null && Entrada2IOS != "")
                    if (!Entrada2IOS.Contains(":"))
                        this.Entrada2.Value = TimeSpan.Parse(Entrada2IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                    else
                        this.Entrada2.Value = TimeSpan.Parse(Entrada2IOS.ToString().PadRight(4, '0'));
                else
                    this.Entrada2.Value = null;

                if (Salida2IOS != null && Salida2IOS != "")
                    if (!Salida2IOS.Contains(":"))
                        this.Salida2.Value = TimeSpan.Parse(Salida2IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                    else
                        this.Salida2.Value = TimeSpan.Parse(Salida2IOS.ToString().PadRight(4, '0'));
                else
                    this.Salida2.Value = null;


                if (Entrada3IOS != null && Entrada3IOS != "")
                    if (!Entrada3IOS.Contains(":"))
                        this.Entrada3.Value = TimeSpan.Parse(Entrada3IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                    else
                        this.Entrada3.Value = TimeSpan.Parse(Entrada3IOS.ToString().PadRight(4, '0'));
                else
                    this.Entrada3.Value = null;

                if (Salida3IOS != null && Salida3IOS != "")
                    if (!Salida3IOS.Contains(":"))
                        this.Salida3.Value = TimeSpan.Parse(Salida3IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                    else
                        this.Salida3.Value = TimeSpan.Parse(Salida3IOS.ToString().PadRight(4, '0'));
                else
                    this.Salida3.Value = null;


                if (Entrada4IOS != null && Entrada4IOS != "")
                    if (!Entrada4IOS.Contains(":"))
                        this.Entrada4.Value = TimeSpan.Parse(Entrada4IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                    else
                        this.Entrada4.Value = TimeSpan.Parse(Entrada4IOS.ToString().PadRight(4, '0'));
                else
                    this.Entrada4.Value = null;

                if (Salida4IOS != null && Salida4IOS != "")
                    if (!Salida4IOS.Contains(":"))
                        this.Salida4.Value = TimeSpan.Parse(Salida4IOS.ToString().PadRight(4, '0').Insert(2, ":"));
                    else
                        this.Salida4.Value = TimeSpan.Parse(Salida4IOS.ToString().PadRight(4, '0'));
                else
                    this.Salida4.Value = null;

            }
        }
        catch (Exception)
        {
            // A parse failure reports the form as invalid instead of leaving partly converted
            // values to be saved.
            return Task.FromResult(false);
        }

        // The result comes only from the IsValid flags, so it is the same on both platforms once
        // the iOS values have been converted.
        return Task.FromResult(this.Entrada1.IsValid
                            && this.Salida1.IsValid
                            && this.Entrada2.IsValid
                            && this.Salida2.IsValid
                            && this.Entrada3.IsValid
                            && this.Salida3.IsValid
                            && this.Entrada4.IsValid
                            && this.Salida4.IsValid
                            );
    }

    /// <summary>
    /// This is the pattern for hours and minutes, where the colon is escaped because TimeSpan
    /// formats need literal characters quoted.
    /// </summary>
    public string strFormatoHora = "hh\\:mm";

    /// <summary>
    /// Función para validar y enviar los datos del viewmodel al servidor
    /// </summary>
    public async Task<bool> PostParte()
    {
        // The token source is only handed to the location lookup, so that lookup is the only step
        // here it can bound.
        CancellationTokenSource cts = new CancellationTokenSource();

        FuncionesGlobales fg = new FuncionesGlobales();

        // This guard stops a second save from starting while one is still in flight. It returns
        // before the busy flag is set, so the running call's finally block still owns the reset.
        if (IsBusy)
        {
            return false;
        }

        bool bResult = false;

        try
        {
            IsBusy = true;

            MensajeAccion = "Un segundo, guardando parte";

            // Validation is enabled only for the duration of Validar(). Afterwards bNoValides
            // stays true until the finally block, which keeps the "obligatoria" and format checks
            // off while the form is reset below.
            bNoValides = false;

            // On iOS, Validar() also parses the typed text fields into the TimeSpan values. So
            // every use of EntradaN/SalidaN.Value further down depends on this call having run
            // first.
            bResult = await Validar();

            bNoValides = true;

            if (!bResult)
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
                // entradas incorrectas 
            }
            else
            {
                // The last-record text is cleared before the server call, so it is gone even if
                // the save then fails.
                App.miMainPage.Login.TextoUltimoRegistro = null;

                if (Estado == CapturaPresenciaViewModel.Insertar)
                {
                    // A new record starts with code 0. Only non-null times are copied onto it,
                    // which leaves unused slots at the constructor's values.
                    Parte = new Parte(DateTime.Now, FechaParte, 0, Contrato.Empresa, Contrato.CentroxContra, Contrato.Cliente, Contrato.NombreCliente, Contrato.CentroCliente, Contrato.NombreCentroCliente,
                                      Contrato.Contrato, App.miMainPage.SettingsService.Trabajador, 0, "", "");

                    if (Entrada1.Value != null)
                        Parte.Entrada1 = Entrada1.Value;
                    if (Salida1.Value != null)
                        Parte.Salida1 = Salida1.Value;
                    if (Entrada2.Value != null)
                        Parte.Entrada2 = Entrada2.Value;
                    if (Salida2.Value != null)
                        Parte.Salida2 = Salida2.Value;
                    if (Entrada3.Value != null)
                        Parte.Entrada3 = Entrada3.Value;
                    if (Salida3.Value != null)
                        Parte.Salida3 = Salida3.Value;
                    if (Entrada4.Value != null)
                        Parte.Entrada4 = Entrada4.Value;
                    if (Salida4.Value != null)
                        Parte.Salida4 = Salida4.Value;

                    Parte.Conceptos = Conceptos;

                    Parte.OtrosConceptos = OtrosConceptos;

                    // Location is attempted only when permission is already granted and the GPS
                    // reports available. No permission prompt is raised here, and the save goes
                    // ahead either way.
#if ANDROID
                    var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
#else
                    // net10.0 has no permission prompt: location access counts as granted.
                    var status = PermissionStatus.Granted;
#endif

                    if (status == PermissionStatus.Granted)
                    {
                        ILocSettings _iLSettings = new LocSettings();

                        var gpsPermission = _iLSettings.isGpsAvailable();

                        if (gpsPermission)
                        {
                            await fg.GetCurrentLocation(cts);
                        }
                    }

                    // "I", "M" and "E" select insert, modify and delete on the same endpoint. The
                    // server answers "OK" or a "KO-message" string, and the alert shows the text
                    // after the first dash.
                    var resultAdd = await _dataPresencias.PostParte(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Usuario.ToString(), "I", Parte, await fg.GetIP());

                    if (resultAdd != "OK")
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "¡No se ha podido guardar el parte! " + resultAdd.Split('-')[1], "Ok");
                        bResult = false;
                    }
                    else
                    {
                        bool respuesta = await App.miMainPage.DisplayAlert("Información", "¡Parte guardado correctamente! ¿Quieres introducir un nuevo parte?", "Sí", "No");
                        if (respuesta)
                        {
                            // The busy flag is released before CargaDatos() so the form can reload
                            // for a new record. bNoValides is set around the reload so that
                            // clearing the times does not show "obligatoria" errors.
                            IsBusy = false;
                            bNoValides = true;
                            await CargaDatos();
                            bNoValides = false;
                        }
                        else
                        {
                            if (App.miMainPage.SettingsService.Particularidades == "CRIT")
                            {
                                App.miMainPage.NavigationService.PopAsync();
                            }
                            else
                            {
                                // When more than one contract exists, the page beneath this one is
                                // removed first. The following pop then returns two levels at
                                // once.
                                if (!SoloUnContrato)
                                    App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);

                                App.miMainPage.NavigationService.PopAsync();
                            }
                        }

                        bResult = true;
                    }


                }
                else
                { // Estado Modificar

                    // When editing, every slot is overwritten, nulls included. A time range
                    // cleared by the user is therefore sent as empty rather than keeping its
                    // previous value.
                    Parte.Entrada1 = Entrada1.Value;
                    Parte.Salida1 = Salida1.Value;
                    Parte.Entrada2 = Entrada2.Value;
                    Parte.Salida2 = Salida2.Value;
                    Parte.Entrada3 = Entrada3.Value;
                    Parte.Salida3 = Salida3.Value;
                    Parte.Entrada4 = Entrada4.Value;
                    Parte.Salida4 = Salida4.Value;

                    Parte.Conceptos = Conceptos;

                    Parte.OtrosConceptos = OtrosConceptos;

#if ANDROID
                    var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
#else
                    // net10.0 has no permission prompt: location access counts as granted.
                    var status = PermissionStatus.Granted;
#endif

                    if (status == PermissionStatus.Granted)
                    {
                        ILocSettings _iLSettings = new LocSettings();

                        var gpsPermission = _iLSettings.isGpsAvailable();

                        if (gpsPermission)
                        {
                            await fg.GetCurrentLocation(cts);
                        }
                    }

                    var resultAdd = await _dataPresencias.PostParte(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Usuario, "M", Parte, await fg.GetIP());

                    if (resultAdd != "OK")
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "¡No se ha podido modificar el parte! " + resultAdd.Split('-')[1], "Ok");
                        bResult = false;
                    }
                    else
                    {
                        App.miMainPage.NavigationService.PopAsync();
                        bResult = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            await App.miMainPage.DisplayAlert("¡Atención!", "¡No se ha podido guardar el parte! " + ex.Message, "Ok");
            bResult = false;
        }
        finally
        {
            // Both flags are reset on every exit path, so the next save starts with validation
            // active.
            bNoValides = false;
            IsBusy = false;
        }

        return bResult;
    }

    [ObservableProperty]
    private bool solicitudEnviada;

    /// <summary>
    /// Delete sends the current Parte with action "E". On success it only raises SolicitudEnviada
    /// and does not navigate.
    /// </summary>
    public async Task EliminaParte()
    {
        FuncionesGlobales fg = new FuncionesGlobales();

        if (IsBusy)
        {
            return;
        }

        try
        {
            // The busy flag is set only after the user confirms, so cancelling leaves nothing to
            // reset.
            if (await App.miMainPage.DisplayAlert("¡Atención! Eliminar parte", "¿Seguro que quieres borrar este parte?", "Sí", "No"))
            {

                IsBusy = true;

                MensajeAccion = "Un segundo, eliminando parte";

                App.miMainPage.Login.TextoUltimoRegistro = null;

                var Respuesta = await _dataPresencias.PostParte(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Usuario, "E", Parte, await fg.GetIP());

                if (Respuesta != "OK")
                {
                    await App.miMainPage.DisplayAlert("Atención", Respuesta.Split('-')[1], "Aceptar");
                }
                else
                {
                    SolicitudEnviada = true;
                }

            }
        }
        catch (Exception ex)
        {
            await App.miMainPage.DisplayAlert("¡Atención!", "¡No se ha podido eliminar el parte! " + ex.Message, "Ok");
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// A record counts as validated or transferred only when Procesado is exactly "S". With no
    /// record loaded, this returns false.
    /// </summary>
    public bool PresenciaValidadaOTraspasada()
    {
        try
        {
            if (Parte != null)
                return Parte.Procesado == "S";
            else
                return false;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
