/*
 * Code-behind for a MAUI page that edits one ascendiente, either a new one or an entry from the
 * settings service's list, through an injected view model set as the binding context. Shell query
 * parameters choose the mode before the page shows. Editor error icons open a popup with that
 * editor's help text, and a button clears and closes it. The discapacidad combo decides whether
 * reduced mobility can be ticked. Each method catches and discards any exception.
 */
using EvvoVan.Models;
using EvvoVan.ViewModels.MisDatos;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.Views.Datos;

public partial class ActAscendiente : ContentPage, IQueryAttributable
{
    ActAscendienteViewModel _viewModel;

    public ActAscendiente(ActAscendienteViewModel viewModel)
    {
        try
        {
            InitializeComponent();
            _viewModel = viewModel;
            BindingContext = _viewModel;
        }
        catch (Exception ex)
        {
        }
    }

    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (query != null)
            {
                // The cast yields null when NUEVO is absent, which falls through to edit mode.
                if ((string)query.GetValueOrDefault("NUEVO") == "S")
                {
                    Title = "Nuevo ascendiente";
                    btnEliminar.Text = "Cancelar";

                    _viewModel.bAccedeAInsertarNoValidarAlEntrar = true;
                    // -1 marks that no list entry is being edited.
                    _viewModel.index = -1;
                    _viewModel.lstAscendiente = new System.Collections.ObjectModel.ObservableCollection<Ascendiente>(App.miMainPage.SettingsService.Ascendientes);
                    _viewModel.AscendienteSelected = new Ascendiente();
                    // A missing NUMERO key throws here, and the catch leaves the page half set up.
                    _viewModel.AscendienteSelected.Numero = Convert.ToInt16(query["NUMERO"]);
                    _viewModel.FechaNacimiento.Value = "";
                    _viewModel.bAccedeAInsertarNoValidarAlEntrar = false;
                }
                else
                {
                    // SELECCIONADO must hold a boxed int; if it is absent, the null cast throws.
                    _viewModel.index = (int)query.GetValueOrDefault("SELECCIONADO");
                    _viewModel.lstAscendiente = new System.Collections.ObjectModel.ObservableCollection<Ascendiente>(App.miMainPage.SettingsService.Ascendientes);
                    // Builds a separate Ascendiente from the list entry rather than binding the
                    // entry itself.
                    _viewModel.AscendienteSelected = new Ascendiente(_viewModel.lstAscendiente[_viewModel.index]);
                    _viewModel.FechaNacimiento.Value = _viewModel.AscendienteSelected.FechaNacimiento.ToString();
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    void ErrorIconClicked(object sender, EventArgs e)
    {
        try
        {
            // Any other sender leaves the old label text, but the popup still opens.
            if (sender is DevExpress.Maui.Editors.TextEdit edTextedit)
            {
                lblError.Text = edTextedit.HelpText;
            }
            else if (sender is DevExpress.Maui.Editors.ComboBoxEdit edCombo)
            {
                lblError.Text = edCombo.HelpText;
            }
            else if (sender is DevExpress.Maui.Editors.DateEdit edDate)
            {
                lblError.Text = edDate.HelpText;
            }

            popUpError.IsOpen = true;
        }
        catch (Exception ex)
        {
        }
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            lblError.Text = "";
            popUpError.IsOpen = false;
        }
        catch (Exception ex)
        {
        }
    }

    private void cboDiscapacidad_SelectionChanged(object sender, EventArgs e)
    {
        try
        {
            cboDiscapacidad.IsDropDownOpen = false;
            cboConvivencia.IsDropDownOpen = false;
            // Only index 1 enables mobility; for example, index 0 or -1 disables it and unticks
            // the checkbox.
            _viewModel.MovilidadHabilitado = (cboDiscapacidad.SelectedIndex == 1 ? true : false);
            if (_viewModel.MovilidadHabilitado == false)
            {
                chkMovilidadReducida.IsChecked = false;
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void btnVolver_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The pop is not awaited.
            App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception ex)
        {
        }
    }
}
