/*
 * Drives a page that captures or edits a time record: four time editors, two entry/exit pairs, and
 * a grid of numeric editors, one per quantity item, all backed by one view model. The constructor
 * binds the view model. ApplyQueryAttributes picks new or modify mode from the navigation query.
 * The button's Loaded handler loads data and reveals the second time pair. A switch swaps the
 * editors between the record's own values and the view model's Discrepancia values. Accept copies
 * editor values back and posts them. Every handler discards any exception it hits, so a failure
 * simply stops that handler silently.
 */
using EvvoVan.ViewModels.RegistroHoras;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using EvvoVan.Helpers;

namespace EvvoVan.Views.RegistroHoras;

public partial class CapturaPartePage : ContentPage, IQueryAttributable
{
    /// <summary>
    /// Stays null if the constructor throws before the last assignment, which is why the handlers
    /// test it before use.
    /// </summary>
    CapturaParteViewModel _viewModel;
    public CapturaPartePage(CapturaParteViewModel viewModel)
    {
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageCapturaPresencia.PageTitle;
            // When the view model raises CheckDiscrepanciasActivo, the switch handler reruns so
            // the editors show whichever value set the switch currently selects. The null event
            // args are harmless because the handler reads only switchDiscrepancia.IsToggled.
            viewModel.CheckDiscrepanciasActivo += () => { switchDiscrepancia_Toggled(switchDiscrepancia, null); };
            


            this.BindingContext = viewModel;
            _viewModel = viewModel;
        }
        catch { }
      

    }

    /// <summary>
    /// The value under NUEVO must equal "S" for new mode. A missing key gives null, and any other
    /// value also falls through to modify mode, which reads the record from SELECCIONADO.
    /// </summary>
    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (query != null)
            {
                if ((string)query.GetValueOrDefault("NUEVO") == "S")
                {
                    //Nuevo Parte
                    Title = "Nuevo parte";
                    _viewModel.Estado = CapturaPresenciaViewModel.Insertar;
                    _viewModel.PermiteModificar = true;
                    //Multi contrato
                    if (((Models.ContratoActivo)query.GetValueOrDefault("CONTRATOUNICO")) != null)
                    {
                        // SoloUnContrato set here is what later stops btnCancelar_Clicked from
                        // removing the page below this one in the navigation stack.
                        _viewModel.SoloUnContrato = true;
                        _viewModel.Contrato =  ((Models.ContratoActivo)query.GetValueOrDefault("CONTRATOUNICO"));
                    } 
                    else
                    {
                        // With no CONTRATOUNICO entry, the contract comes from CONTRATO and
                        // SoloUnContrato keeps whatever value the view model already had.
                        _viewModel.Contrato = ((Models.ContratoActivo)query.GetValueOrDefault("CONTRATO"));
                    }
                    
                    _viewModel.gridConceptos = gridConceptos;
                    gridModificar.IsVisible = false;
                    btnCancelar2.IsVisible = false;
                }
                else
                {
                    // Modificación parte
                    Title = "Modificación del parte";
                    Models.Parte parte = (Models.Parte)query.GetValueOrDefault("SELECCIONADO");
                    _viewModel.Parte = parte;
                    _viewModel.Estado = CapturaPresenciaViewModel.Modificar;
                    // Editing is allowed only when the record has no discrepancy and was saved
                    // today. Dates are compared as short-date strings in the current culture, so
                    // time of day is ignored. For example, saved today at 08:00 and opened at
                    // 17:30 is editable; saved yesterday is read-only.
                    _viewModel.PermiteModificar = !(parte.HayDiscrepancia || (parte.FechaGrabacion.ToShortDateString() != DateTime.Now.ToShortDateString()));
                    _viewModel.gridConceptos = gridConceptos;
                    // Modify mode hides the accept button and the insert grid, and locks the date,
                    // so saving in this mode goes through the controls that stay visible.
                    btnAceptar.IsVisible = false;
                    dpFechaParte.IsEnabled = false;
                    gridInsertar.IsVisible = false;
                }
            }

        }
        catch
        {
        }
        
    }

   

    /// <summary>
    /// Shows either the discrepancy values (switch on) or the record's own values (switch off) in
    /// the same editors. Editors whose source value is null are cleared.
    /// </summary>
    private void switchDiscrepancia_Toggled(object sender, ToggledEventArgs e)
    {
        // i is the position in gridConceptos.Children and advances only for items whose
        // OmiteEnPartes is false. The grid children must therefore match those items in list
        // order. For example, with items [A omitted, B, C], B goes to Children[0] and C to
        // Children[1].
        int i = 0;
        try
        {
            if (_viewModel != null)
            {
                if (_viewModel.Discrepancia != null)
                {
                    if (switchDiscrepancia.IsToggled)
                    {
                        if (_viewModel.Discrepancia.Entrada1 != null)
                        {
                            // The light red disabled-text colour marks values taken from the
                            // discrepancy rather than from the record.
                            teEntrada1.DisabledTextColor = Color.FromRgb(255, 102, 102);
                            teEntrada1.TimeSpan = _viewModel.Discrepancia.Entrada1;
                        }
                        else
                        {
                            teEntrada1.TimeSpan = null;
                        }

                        if (_viewModel.Discrepancia.Salida1 != null)
                        {
                            teSalida1.DisabledTextColor = Color.FromRgb(255, 102, 102);
                            teSalida1.TimeSpan = _viewModel.Discrepancia.Salida1;
                        }
                        else
                        {
                            teSalida1.TimeSpan = null;
                        }

                        if (_viewModel.Discrepancia.Entrada2 != null)
                        {
                            teEntrada2.DisabledTextColor = Color.FromRgb(255, 102, 102);
                            teEntrada2.TimeSpan = _viewModel.Discrepancia.Entrada2;
                        }
                        else
                        {
                            teEntrada2.TimeSpan = null;
                        }

                        if (_viewModel.Discrepancia.Salida2 != null)
                        {
                            teSalida2.DisabledTextColor = Color.FromRgb(255, 102, 102);
                            teSalida2.TimeSpan = _viewModel.Discrepancia.Salida2;
                        }
                        else
                        {
                            teSalida2.TimeSpan = null;
                        }

                        // Iterates the discrepancy's own item list, not _viewModel.Conceptos, but
                        // relies on the same index mapping into the grid.
                        foreach (Models.Concepto cp in _viewModel.Discrepancia.Conceptos)
                        {
                            if (!cp.OmiteEnPartes)
                            {
                                ((DevExpress.Maui.Editors.NumericEdit)this.gridConceptos.Children[i]).DisabledTextColor = Color.FromRgb(255, 102, 102);
                                ((DevExpress.Maui.Editors.NumericEdit)this.gridConceptos.Children[i]).Value = Convert.ToDecimal(cp.Cantidad);
                                i = i + 1;
                            }
                        }
                    }


                    else
                    {
                        // The default grey is looked up as Gray200 in the first merged resource
                        // dictionary. If that dictionary lacks the key or holds a non-Color value,
                        // the handler stops here.
                        var origColor = (Application.Current!.Resources.MergedDictionaries.ElementAt(0));

                        teEntrada1.DisabledTextColor =  (Color)origColor["Gray200"];
                        teSalida1.DisabledTextColor = (Color)origColor["Gray200"];
                        teEntrada2.DisabledTextColor = (Color)origColor["Gray200"];
                        teSalida2.DisabledTextColor = (Color)origColor["Gray200"];


                        // This branch needs _viewModel.Parte to be set. If it is null, the first
                        // property read throws and the editors keep what they showed before.
                        if (_viewModel.Parte.Entrada1 != null)
                        {
                            teEntrada1.TimeSpan = _viewModel.Parte.Entrada1;
                        }
                        else
                        {
                            teEntrada1.TimeSpan = null;
                        }

                        if (_viewModel.Parte.Salida1 != null)
                        {
                            teSalida1.TimeSpan = _viewModel.Parte.Salida1;
                        }
                        else
                        {
                            teSalida1.TimeSpan = null;
                        }

                        if (_viewModel.Parte.Entrada2 != null)
                        {
                            teEntrada2.TimeSpan = _viewModel.Parte.Entrada2;
                        }
                        else
                        {
                            teEntrada2.TimeSpan = null;
                        }

                        if (_viewModel.Parte.Salida2 != null)
                        {
                            teSalida2.TimeSpan = _viewModel.Parte.Salida2;
                        }
                        else
                        {
                            teSalida2.TimeSpan = null;
                        }

                        foreach (Models.Concepto cp in _viewModel.Conceptos)
                        {
                            if (!cp.OmiteEnPartes)
                            {
                                ((DevExpress.Maui.Editors.NumericEdit)this.gridConceptos.Children[i]).DisabledTextColor = (Color)origColor["Gray200"];
                                ((DevExpress.Maui.Editors.NumericEdit)this.gridConceptos.Children[i]).Value = Convert.ToDecimal(cp.Cantidad);
                                i = i + 1;
                            }
                        }
                    }
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// Android reveals the two second-pair editors individually and hides the button on the first
    /// tap. On iOS the first tap shows stackLayoutHorario2 and the button stays, then a second tap
    /// hides it. On other platforms the handler does nothing.
    /// </summary>
    private void btnMostrarMas_Clicked(object sender, EventArgs e)
    {
        try
        {

            if (Device.RuntimePlatform == "Android")
            {
                if (!teEntrada2.IsVisible)
                {
                    teEntrada2.IsVisible = true;
                    teSalida2.IsVisible = true;
                    btnMostrarMas.IsVisible = false;
                }
                else
                {
                    btnMostrarMas.IsVisible = false;
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                if (!stackLayoutHorario2.IsVisible)
                {
                    stackLayoutHorario2.IsVisible = true;
                }
                else
                {
                    btnMostrarMas.IsVisible = false;
                }
            }


        }
        catch
        {
        }
    }

    private async void AceptarModificar_Clicked(object sender, EventArgs e)
    {
        int i = 0;
        try
        {
            btnAceptar.Focus();
            if (this._viewModel != null)
            {
                // Only non-empty editors overwrite the view model. A cleared editor leaves the
                // previous Value in place rather than nulling it.
                if (teEntrada1.Time != null)
                {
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

                foreach (Models.Concepto cp in _viewModel.Conceptos)
                {
                    if (!cp.OmiteEnPartes)
                    {
                        // Reads the grid with the same OmiteEnPartes-skipping index as the switch
                        // handler. An empty numeric editor is stored as 0.
                        cp.Cantidad = ((DevExpress.Maui.Editors.NumericEdit)this.gridConceptos.Children[i]).Value != null ? Convert.ToDouble(((DevExpress.Maui.Editors.NumericEdit)this.gridConceptos.Children[i]).Value) : 0;
                        i = i + 1;
                    }
                }
                i = 0;
                // On a successful post, the layout goes back to one time pair with btnMostrarMas
                // visible. On failure the layout is left as it was.
                if((await _viewModel.PostParte()))
                {
                    teEntrada2.IsVisible = false;
                    teSalida2.IsVisible = false;
                    stackLayoutHorario2.IsVisible = false;
                    btnMostrarMas.IsVisible = true;

                }
                
            }
        }
        catch
        {
        }
    }

    private async void btnEliminar_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (this._viewModel != null)
            {
                // Deletion is left entirely to the view model.
                await _viewModel.EliminaParte();
            }
           
        }
        catch 
        { 
        }
    }

    private async void btnCancelar_Clicked(object sender, EventArgs e)
    {
        bool salir = false;
        try
        {
            // With a discrepancy, the page closes at once with no confirmation.
            if (_viewModel != null && _viewModel.HayDiscrepancia)
            {
                App.miMainPage.NavigationService.PopAsync();
            } 
            else
            {
                // Read-only pages have nothing to lose, so they exit without asking. Editable
                // pages ask first and stay open if the user answers No.
                if (!_viewModel.PermiteModificar)
                {
                    salir = true;
                }
                else
                {
                    salir = await App.miMainPage.DisplayAlert("¡Atención!", "Si cancelas ahora, no se guardarán los cambios, ¿seguro que quieres salir? ", "Sí", "No");
                }
                
                if (salir)
                {
                    if (_viewModel.Estado == CapturaPresenciaViewModel.Insertar && !_viewModel.SoloUnContrato)
                    {
                        // In new mode without a single preset contract, the page just below this
                        // one is removed before popping. For example, a stack [A, B, this page]
                        // has Count 3, so index 1 (B) is removed and the pop lands on A.
                        App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);
                    }
                    App.miMainPage.NavigationService.PopAsync();
                }
            }

        }
        catch { }
    }


    private void btnVolver_Clicked(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.NavigationService.PopAsync();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Copies the tapped editor's HelpText into the error popup. A sender of any other type leaves
    /// lblError.Text unchanged, but the popup still opens.
    /// </summary>
    private void ErrorIconClicked(Object sender, EventArgs e)
    {
        try
        {
            if (sender is DevExpress.Maui.Editors.TextEdit)
            {
                lblError.Text = ((DevExpress.Maui.Editors.TextEdit)sender).HelpText;
            }
            else if (sender is DevExpress.Maui.Editors.ComboBoxEdit)
            {
                lblError.Text = ((DevExpress.Maui.Editors.ComboBoxEdit)sender).HelpText;
            }
            else if (sender is DevExpress.Maui.Editors.DateEdit)
            {
                lblError.Text = ((DevExpress.Maui.Editors.DateEdit)sender).HelpText;
            }
            else if (sender is DevExpress.Maui.Editors.MultilineEdit)
            {
                lblError.Text = ((DevExpress.Maui.Editors.MultilineEdit)sender).HelpText;
            }
            popUpError.IsOpen = true;
        }
        catch
        {
        }

    }

    /// <summary>
    /// Clears the message and closes the popup opened by ErrorIconClicked.
    /// </summary>
    private void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            lblError.Text = "";
            popUpError.IsOpen = false;
        }
        catch
        {
        }
    }

    /// <summary>
    /// Used as the page's load hook. It runs CargaDatos, then shows the second time pair when
    /// Entrada2Inicial is non-null. iOS shows the container, and every other platform shows the two
    /// editors, matching btnMostrarMas_Clicked. It runs each time the button is loaded.
    /// </summary>
    private void btnVolver_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                _viewModel.CargaDatos();
                if (Device.RuntimePlatform == "iOS")
                {
                    if (_viewModel.Entrada2Inicial != null)
                    {
                        stackLayoutHorario2.IsVisible = true;
                        btnMostrarMas.IsVisible = false;
                    }
                }
                else
                {
                    if (_viewModel.Entrada2Inicial != null)
                    {
                        teEntrada2.IsVisible = true;
                        teSalida2.IsVisible = true;
                        btnMostrarMas.IsVisible = false;
                    }
                }
            }
        }
        catch
        {
        }
    }

}
