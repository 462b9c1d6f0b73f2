/*
 * Code-behind for a page that creates or modifies a "parte": up to four Entrada/Salida time pairs
 * plus numeric editors for Conceptos and OtrosConceptos, all backed by CapturaPresenciaViewModel.
 * Navigation query attributes pick insert or modify mode, set which buttons and grids show, and
 * hand the concept grids to the view model. When btnVolver loads, the view model loads its data
 * and the page reveals the extra time rows that have initial values; btnMostrarMas reveals further
 * rows one at a time. The discrepancy switch swaps the displayed values between the view model's
 * Discrepancia and its initial values, and the accept button copies editor values back by child
 * position before posting. Every method catches and discards any exception, so a failure part-way
 * leaves the page as far as it got.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvvoVan;
using EvvoVan.Helpers;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Editors;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Newtonsoft.Json;
using SkiaSharp.Extended.UI.Controls;
using Color = Microsoft.Maui.Graphics.Color;
using EvvoVan.ViewModels.RegistroHoras;
using EvvoVan.Models;
using EvvoVan.ViewModels;
using DevExpress.Maui.Core.Internal;
namespace EvvoVan.Views.RegistroHoras;

public partial class CapturaPresenciaPage : ContentPage, IQueryAttributable
{
    /// <summary>
    /// Assigned last in the constructor's try block, so if InitializeComponent throws it stays
    /// null; that is why the handlers test it before use.
    /// </summary>
    CapturaPresenciaViewModel _viewModel;
    public CapturaPresenciaPage(CapturaPresenciaViewModel viewModel) 
    {
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageCapturaPresencia.PageTitle;
            // Lets the view model ask the page to reapply the current switch state. The handler
            // reads switchDiscrepancia.IsToggled directly, so passing null event arguments is
            // enough, and its null check covers any raise before _viewModel is set.
            viewModel.CheckDiscrepanciasActivo += () => switchDiscrepancia_Toggled(switchDiscrepancia, null);
            BindingContext = viewModel;
            _viewModel = viewModel;
        }
        catch (Exception)
        {

        }
    }
    /// <summary>
    /// Called by Shell navigation with the route's parameters. Only a NUEVO value of exactly "S"
    /// selects insert mode; any other value, including a missing key, takes the modification
    /// branch, which expects a Parte under SELECCIONADO.
    /// </summary>
    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (query != null)
            {
                if (((string)query.GetValueOrDefault("NUEVO")) == "S")
                {
                    Title = "Nuevo parte";
                    _viewModel.Estado = CapturaPresenciaViewModel.Insertar;
                    _viewModel.PermiteModificar = true;
                    // A CONTRATOUNICO entry wins over CONTRATO and also sets SoloUnContrato, which
                    // later stops cancel from removing the page below this one.
                    if ((ContratoActivo)query.GetValueOrDefault("CONTRATOUNICO") != null)
                    {
                        _viewModel.SoloUnContrato = true;
                        _viewModel.Contrato = (ContratoActivo)query.GetValueOrDefault("CONTRATOUNICO");
                    }
                    else
                    {
                        _viewModel.Contrato = (ContratoActivo)query.GetValueOrDefault("CONTRATO");
                    }
                    
                    // The view model gets the live grids so it can work with the concept editors;
                    // both branches pass them. Insert mode then hides the modification controls.
                    _viewModel.gridConceptos = gridConceptos;
                    _viewModel.gridOtrosConceptos = gridOtrosConceptos;
                    gridModificar.IsVisible = false;
                    btnCancelar2.IsVisible = false;
                }
                else
                {
                    Title = "Modificación del parte";
                    Parte miParte = (Parte)query.GetValueOrDefault("SELECCIONADO");
                    _viewModel.Parte = miParte;
                    _viewModel.Estado = CapturaPresenciaViewModel.Modificar;
                    // Editable only when there is no discrepancy and the record was saved on
                    // today's calendar date. The dates are compared as short date strings in the
                    // same culture, so a record saved at 23:50 yesterday gives different strings
                    // and opens read-only.
                    _viewModel.PermiteModificar = !miParte.HayDiscrepancia && miParte.FechaGrabacion.ToShortDateString() == DateTime.Now.ToShortDateString() ;
                    _viewModel.gridConceptos = gridConceptos;
                    _viewModel.gridOtrosConceptos = gridOtrosConceptos;
                    btnAceptar.IsVisible = false;
                    dpFechaParte.IsEnabled = false;
                    gridInsertar.IsVisible = false;
                    // The validated-or-transferred check runs only while the record is still
                    // editable; if it returns true, the page becomes read-only.
                    if(_viewModel.PermiteModificar)
                    {
                        _viewModel.PermiteModificar = !_viewModel.PresenciaValidadaOTraspasada();
                    }
                    
                }
            }
        }
        catch (Exception)
        {

        }
    }
    /// <summary>
    /// Also runs through CheckDiscrepanciasActivo. i walks gridConceptos.Children and advances only
    /// for concepts without OmiteEnPartes, so the grid must hold one editor per such concept, in
    /// the same order. Example: concepts A (omitted), B, C put B in Children[0] and C in
    /// Children[1].
    /// </summary>
    private void switchDiscrepancia_Toggled(object sender, ToggledEventArgs e)
    {
        int i = 0;
        try
        {
            if (_viewModel != null && _viewModel.Discrepancia != null)
            {
                // Switch on: each non-null Discrepancia time goes into its editor in a reddish
                // disabled colour. A null field leaves that editor showing whatever it already
                // had.
                if (switchDiscrepancia.IsToggled)
                {
                    if (_viewModel.Discrepancia.Entrada1 != null)
                    {
                        teEntrada1.DisabledTextColor = Color.FromRgb(255, 102, 102); ;
                        teEntrada1.TimeSpan = _viewModel.Discrepancia.Entrada1;
                    }
                    if (_viewModel.Discrepancia.Salida1 != null)
                    {
                        teSalida1.DisabledTextColor = Color.FromRgb(255, 102, 102); ;
                        teSalida1.TimeSpan = _viewModel.Discrepancia.Salida1;
                    }
                    if (_viewModel.Discrepancia.Entrada2 != null)
                    {
                        teEntrada2.DisabledTextColor = Color.FromRgb(255, 102, 102); ;
                        teEntrada2.TimeSpan = _viewModel.Discrepancia.Entrada2;
                    }
                    if (_viewModel.Discrepancia.Salida2 != null)
                    {
                        teSalida2.DisabledTextColor = Color.FromRgb(255, 102, 102); ;
                        teSalida2.TimeSpan = _viewModel.Discrepancia.Salida2;
                    }
                    if (_viewModel.Discrepancia.Entrada3 != null)
                    {
                        teEntrada3.DisabledTextColor = Color.FromRgb(255, 102, 102); ;
                        teEntrada3.TimeSpan = _viewModel.Discrepancia.Entrada3;
                    }
                    if (_viewModel.Discrepancia.Salida3 != null)
                    {
                        teSalida3.DisabledTextColor = Color.FromRgb(255, 102, 102); ;
                        teSalida3.TimeSpan = _viewModel.Discrepancia.Salida3;
                    }
                    if (_viewModel.Discrepancia.Entrada4 != null)
                    {
                        teEntrada4.DisabledTextColor = Color.FromRgb(255, 102, 102); ;
                        teEntrada4.TimeSpan = _viewModel.Discrepancia.Entrada4;
                    }
                    if (_viewModel.Discrepancia.Salida4 != null)
                    {
                        teSalida4.DisabledTextColor = Color.FromRgb(255, 102, 102); ;
                        teSalida4.TimeSpan = _viewModel.Discrepancia.Salida4;
                    }
                    // Uses the Discrepancia's own concept list, with the same index rule as above,
                    // so it must match the grid's order.
                    foreach (var concepto in _viewModel.Discrepancia.Conceptos)
                    {
                        if (!concepto.OmiteEnPartes)
                        {
                            ((NumericEdit)gridConceptos.Children[i]).DisabledTextColor = Color.FromRgb(255, 102, 102);
                            ((NumericEdit)gridConceptos.Children[i]).Value = (decimal?)concepto.Cantidad;
                            i++;
                        }
                    }
                }
                else
                {
                    // Switch off: restores the Gray200 colour from the first merged resource
                    // dictionary. If that dictionary lacks the key, the cast throws and the catch
                    // leaves the editors partly reset.
                    var systemStyles = Application.Current.Resources.MergedDictionaries.ElementAt(0);
                    teEntrada1.DisabledTextColor = (Color)systemStyles["Gray200"];
                    teSalida1.DisabledTextColor = (Color)systemStyles["Gray200"];
                    teEntrada2.DisabledTextColor = (Color)systemStyles["Gray200"];
                    teSalida2.DisabledTextColor = (Color)systemStyles["Gray200"];
                    teEntrada3.DisabledTextColor = (Color)systemStyles["Gray200"];
                    teSalida3.DisabledTextColor = (Color)systemStyles["Gray200"];
                    teEntrada4.DisabledTextColor = (Color)systemStyles["Gray200"];
                    teSalida4.DisabledTextColor = (Color)systemStyles["Gray200"];
                    // The test reads the view model's current value, but the editor gets the
                    // matching Inicial value. A pair whose current value is null keeps its
                    // discrepancy value on screen.
                    if (_viewModel.Entrada1.Value != null)
                    {
                        teEntrada1.TimeSpan = _viewModel.Entrada1Inicial;
                    }
                    if (_viewModel.Salida1.Value != null)
                    {
                        teSalida1.TimeSpan = _viewModel.Salida1Inicial;
                    }
                    if (_viewModel.Entrada2.Value != null)
                    {
                        teEntrada2.TimeSpan = _viewModel.Entrada2Inicial;
                    }
                    if (_viewModel.Salida2.Value != null)
                    {
                        teSalida2.TimeSpan = _viewModel.Salida2Inicial;
                    }
                    if (_viewModel.Entrada3.Value != null)
                    {
                        teEntrada3.TimeSpan = _viewModel.Entrada3Inicial;
                    }
                    if (_viewModel.Salida3.Value != null)
                    {
                        teSalida3.TimeSpan = _viewModel.Salida3Inicial;
                    }
                    if (_viewModel.Entrada4.Value != null)
                    {
                        teEntrada4.TimeSpan = _viewModel.Entrada4Inicial;
                    }
                    if (_viewModel.Salida4.Value != null)
                    {
                        teSalida4.TimeSpan = _viewModel.Salida4Inicial;
                    }
                    // Restores quantities from the view model's Conceptos, matched to grid
                    // children by the same skip-OmiteEnPartes counting.
                    foreach (Concepto concepto in _viewModel.Conceptos)
                    {
                        if (!concepto.OmiteEnPartes)
                        {
                            ((NumericEdit)gridConceptos.Children[i]).DisabledTextColor = (Color)systemStyles["Gray200"];
                            ((NumericEdit)gridConceptos.Children[i]).Value = (decimal?)concepto.Cantidad;
                            i++;
                        }
                    }
                }
            }
        }
        catch (Exception)
        {

        }
    }
    /// <summary>
    /// Each tap reveals the next hidden pair in the order 2, 3, 4, and the button hides itself
    /// after pair 4. Android toggles the individual editors and iOS toggles whole stack layouts; on
    /// any other platform a tap does nothing.
    /// </summary>
    private void btnMostrarMas_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                if (!teEntrada2.IsVisible)
                {
                    teEntrada2.IsVisible = true;
                    teSalida2.IsVisible = true;
                }
                else if (!teEntrada3.IsVisible)
                {
                    teEntrada3.IsVisible = true;
                    teSalida3.IsVisible = true;
                }
                else
                {
                    teEntrada4.IsVisible = true;
                    teSalida4.IsVisible = true;
                    btnMostrarMas.IsVisible = false;
                }
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                if (!stackLayoutHorario2.IsVisible)
                {
                    stackLayoutHorario2.IsVisible = true;
                }
                else if (!stackLayoutHorario3.IsVisible)
                {
                    stackLayoutHorario3.IsVisible = true;
                }
                else
                {
                    stackLayoutHorario4.IsVisible = true;
                    btnMostrarMas.IsVisible = false;
                }
            }
        }
        catch (Exception)
        {

        }
    }
    /// <summary>
    /// Pushes the on-screen values into the view model, posts the parte, and on success collapses
    /// the extra time rows.
    /// </summary>
    private async void AceptarModificar_Clicked(object sender, EventArgs e)
    {
        int i = 0;
        try
        {
            //Primero ocultamos el teclado.
            btnAceptar.Focus();
            if (_viewModel != null)
            {
                //Cogemos los valores de los timepicker y se los damos al viewModel.
                if (teEntrada1.Time != null)
                {
                    // Only editors with a time are copied. Clearing an editor therefore leaves the
                    // view model's earlier value in place rather than setting it to null.
                    _viewModel.Entrada1.Value = teEntrada1.TimeSpan;
                }
                if (teSalida1.Time != null)
                {
                    _viewModel.Salida1.Value = teSalida1.TimeSpan;
                }
                if (teEntrada2.Time != null)
                {
                    _viewModel.Entrada2.Value = teEntrada2.TimeSpan;
                }
                if (teSalida2.Time != null)
                {
                    _viewModel.Salida2.Value = teSalida2.TimeSpan;
                }
                if (teEntrada3.Time != null)
                {
                    _viewModel.Entrada3.Value = teEntrada3.TimeSpan;
                }
                if (teSalida3.Time != null)
                {
                    _viewModel.Salida3.Value = teSalida3.TimeSpan;
                }
                if (teEntrada4.Time != null)
                {
                    _viewModel.Entrada4.Value = teEntrada4.TimeSpan;
                }
                if (teSalida4.Time != null)
                {
                    _viewModel.Salida4.Value = teSalida4.TimeSpan;
                }
                //Cogemos los valores actales de los conceptos (los que tienen entrada de valores.
                foreach (Concepto concepto in _viewModel.Conceptos)
                {
                    if (!concepto.OmiteEnPartes)
                    {
                        concepto.Cantidad = ((NumericEdit)gridConceptos.Children[i]).Value != (decimal)0 ? Convert.ToDouble(((NumericEdit)gridConceptos.Children[i]).Value) : 0;
                        i++;
                    }
                }
                //Cogemos los valores actales de los otros conceptos.
                i = 0;
                foreach (Concepto concepto in _viewModel.OtrosConceptos)
                {
                    concepto.Cantidad = ((NumericEdit)gridOtrosConceptos.Children[i]).Value != (decimal)0 ? Convert.ToDouble(((NumericEdit)gridOtrosConceptos.Children[i]).Value) : 0;
                    i++;
                }
                //Grabamos los datos en la BD.
                if (await _viewModel.PostParte())
                {
                    //Al realizar el envío desmarcamos los campos de mhoras para toda la jornada.
                    teEntrada2.IsVisible = false;
                    // After a successful post, rows 2–4 are hidden through both the Android
                    // editors and the iOS stack layouts, whatever the platform, so the next entry
                    // starts with a single pair.
                    teSalida2.IsVisible = false;
                    teEntrada3.IsVisible = false;
                    teSalida3.IsVisible = false;
                    teEntrada4.IsVisible = false;
                    teSalida4.IsVisible = false;
                    //iOS
                    stackLayoutHorario2.IsVisible = false;
                    stackLayoutHorario3.IsVisible = false;
                    stackLayoutHorario4.IsVisible = false;
                    // Shown again so the rows can be revealed in order by btnMostrarMas.
                    btnMostrarMas.IsVisible = true;
                }
            }
        }
        catch (Exception)
        {

        }
    }
    /// <summary>
    /// Deletion is left wholly to the view model; this handler awaits it and discards any
    /// exception.
    /// </summary>
    private async void btnEliminar_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                await _viewModel.EliminaParte();
            }
        }
        catch (Exception)
        {

        }
    }
    /// <summary>
    /// Leaves the page, asking for confirmation only when there could be unsaved edits.
    /// </summary>
    private async void btnCancelar_Clicked(object sender, EventArgs e)
    {
        bool answer = false;
        try
        {
            //Si se esta realizando una modificación de un parte de este realiza una acción distinta.
            if (_viewModel != null && _viewModel.HayDiscrepancia)
            {
                // When the record has a discrepancy, the page pops at once with no prompt. The
                // PopAsync task is not awaited.
                App.miMainPage.NavigationService.PopAsync();
            }
            else
            {
                //Antes de salir preguntamos, si no es modificación
                if (!_viewModel.PermiteModificar)
                {
                    // In a read-only page nothing can be lost, so no prompt is shown.
                    answer = true;
                }
                else
                {
                    answer = await App.miMainPage.DisplayAlert("¡Atención!", "Si cancelas ahora, no se guardarán los cambios, ¿seguro que quieres salir? ", "Sí", "No");
                }

                if (answer)
                {
                    // In insert mode with a choice of contracts, the page two below the top of the
                    // stack is also removed. Example: stack [A, B, this] has Count 3, so index 1
                    // (B) is removed and the pop lands on A.
                    if (_viewModel.Estado == CapturaPresenciaViewModel.Insertar && !_viewModel.SoloUnContrato)
                    {
                        //En principio no deberia pasar por aqui ya que si es para insertar, no tiene aprobación y por lo tanto puede volver siempre a seleccionar.
                        App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);
                    }
                    // Not awaited, so the handler returns before the pop finishes.
                    App.miMainPage.NavigationService.PopAsync();
                }
            }
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Pops without saving or prompting.
    /// </summary>
    private void btnVolver_Clicked(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception)
        {

        }
    }
    /// <summary>
    /// Shows the HelpText of the tapped editor in the error popup. A sender of any other type
    /// leaves the previous label text but still opens the popup.
    /// </summary>
    private void ErrorIconClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender is TextEdit)
            {
                lblError.Text = ((TextEdit)sender).HelpText;
            }
            else if (sender is ComboBoxEdit)
            {
                lblError.Text = ((ComboBoxEdit)sender).HelpText;
            }
            else if (sender is DateEdit)
            {
                lblError.Text = ((DateEdit)sender).HelpText;
            }
            else if (sender is MultilineEdit) //Comentarios entrando.
            {
                lblError.Text = ((MultilineEdit)sender).HelpText;
            }
            popUpError.IsOpen = true;
        }
        catch (Exception)
        {

        }
    }
    /// <summary>
    /// Closes the error popup and clears its text so the next open starts empty.
    /// </summary>
    private void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            lblError.Text = "";
            popUpError.IsOpen = false;
        }
        catch (Exception)
        {

        }
    }
    /// <summary>
    /// btnVolver's Loaded event serves as the page's load hook: CargaDatos runs first, so the
    /// Inicial values it reads are filled in. Each row is checked on its own; with only
    /// Entrada3Inicial set, row 3 shows while row 2 stays hidden, and the next btnMostrarMas tap
    /// then reveals row 2.
    /// </summary>
    private void btnVolver_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                _viewModel.CargaDatos(); //Cargamos los datos de modificaciones.

                // iOS reveals stack layouts; every other platform reveals the individual editors
                // here, unlike btnMostrarMas, which only handles Android and iOS.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (_viewModel.Entrada2Inicial != null)
                    {
                        stackLayoutHorario2.IsVisible = true;
                    }
                    if (_viewModel.Entrada3Inicial != null)
                    {
                        stackLayoutHorario3.IsVisible = true;
                    }
                    if (_viewModel.Entrada4Inicial != null)
                    {
                        stackLayoutHorario4.IsVisible = true;
                        btnMostrarMas.IsVisible = false;
                    }
                }
                else
                {
                    // Only the Entrada initial value is tested, but both editors of the pair are
                    // shown.
                    if (_viewModel.Entrada2Inicial != null)
                    {
                        teEntrada2.IsVisible = true;
                        teSalida2.IsVisible = true;
                    }
                    if (_viewModel.Entrada3Inicial != null)
                    {
                        teEntrada3.IsVisible = true;
                        teSalida3.IsVisible = true;
                    }
                    // With pair 4 visible there is nothing left to reveal, so btnMostrarMas is
                    // hidden, matching what the button does on its own last tap.
                    if (_viewModel.Entrada4Inicial != null)
                    {
                        teEntrada4.IsVisible = true;
                        teSalida4.IsVisible = true;
                        btnMostrarMas.IsVisible = false;
                    }
                }
            }
        }
        catch (Exception)
        {

        }
    }
}
