/*
 * Backs a page for creating or editing one descendant entry. The constructor stores the injected
 * view model and makes it the binding context. Shell navigation then calls ApplyQueryAttributes,
 * which either starts a blank entry or loads an existing entry by its list index. The remaining
 * handlers show an editor's help text in a popup, close that popup, tie the mobility checkbox to
 * the disability combo, and navigate back.
 */
#nullable disable

namespace EvvoVan.Views.Datos;

using EvvoVan.ViewModels.MisDatos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvvoVan.Models;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Maui.Core.Internal;

public partial class ActDescendiente : ContentPage, IQueryAttributable
    {
    /// <summary>
    /// Kept alongside BindingContext so query handling can set view-model state directly.
    /// </summary>
    ActDescendienteViewModel _viewModel;

    public ActDescendiente(ActDescendienteViewModel viewModel)
    {
        try
        {
            InitializeComponent();
            BindingContext = viewModel;
            _viewModel = viewModel;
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
                // A missing "NUEVO" key yields null, so any value other than "S" falls through to
                // the edit branch.
                if ((string)query.GetValueOrDefault("NUEVO") == "S")
                {
                    this.Title = "Nuevo descendiente";
                    btnEliminar.Text = "Cancelar";
                    // Raised before the fields below are reset and lowered after them, so it
                    // covers only these assignments.
                    _viewModel.bAccedeAInsertarNoValidarAlEntrar = true;
                    // An index of -1 marks that no existing list entry is selected.
                    _viewModel.index = -1;
                    _viewModel.lstDescendiente = new ObservableCollection<Descendiente>(App.miMainPage.SettingsService.Descendientes);
                    _viewModel.DescendienteSelected = new Descendiente();
                    // If "NUMERO" is absent, the indexer throws, and the catch below swallows the
                    // exception, leaving the page partly set up.
                    _viewModel.DescendienteSelected.Numero = Convert.ToInt16(query["NUMERO"]);
                    _viewModel.FechaNacimiento.Value = "";
                    _viewModel.FechaAdopcion.Value = "";
                    _viewModel.bAccedeAInsertarNoValidarAlEntrar = false;
                }
                else
                {
                    // Unboxing a missing "SELECCIONADO" value throws, which ends setup in the
                    // catch.
                    _viewModel.index = (int)query.GetValueOrDefault("SELECCIONADO");
                    _viewModel.lstDescendiente = new ObservableCollection<Descendiente>(App.miMainPage.SettingsService.Descendientes);

                    // Built through the Descendiente constructor from the list item instead of
                    // holding that item itself.
                    _viewModel.DescendienteSelected = new Descendiente(_viewModel.lstDescendiente[_viewModel.index]);

                    _viewModel.FechaNacimiento.Value = _viewModel.DescendienteSelected.FechaNacimiento.ToString();
                    _viewModel.FechaAdopcion.Value = _viewModel.DescendienteSelected.FechaAcogida.ToString();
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
            // Each supported editor type exposes HelpText, which becomes the popup message.
            if (sender is DevExpress.Maui.Editors.TextEdit)
            {
                DevExpress.Maui.Editors.TextEdit temp = sender as DevExpress.Maui.Editors.TextEdit;

                lblError.Text = temp.HelpText;

            }
            else if (sender is DevExpress.Maui.Editors.ComboBoxEdit)
            {
                DevExpress.Maui.Editors.ComboBoxEdit temp = sender as DevExpress.Maui.Editors.ComboBoxEdit;

                lblError.Text = temp.HelpText;
            }
            else if (sender is DevExpress.Maui.Editors.DateEdit)
            {
                DevExpress.Maui.Editors.DateEdit temp = sender as DevExpress.Maui.Editors.DateEdit;

                lblError.Text = temp.HelpText;
            }

            // The popup opens even for an unmatched sender, showing whatever text lblError already
            // holds.
            popUpError.IsOpen = true;
        }
        catch (Exception ex)
        {

        }
    }

    void Button_Clicked(object sender, EventArgs e)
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

    void cboDiscapacidad_SelectionChanged(object sender, EventArgs e)
    {
        try
        {
            cboDiscapacidad.IsDropDownOpen = false;
            // For example, SelectedIndex 1 enables mobility, while 0 or -1 disables it and
            // unchecks the box.
            _viewModel.MovilidadHabilitado = (cboDiscapacidad.SelectedIndex == 1);

            if (!_viewModel.MovilidadHabilitado)
                chkMovilidadReducida.IsChecked = false;
        }
        catch (Exception ex)
        {

        }
    }
    #region Eventos

    void btnVolver_Clicked(object sender, EventArgs e)
    {
        try
        {
            // PopAsync is not awaited, so the handler returns before navigation finishes.
            App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception ex)
        {
        }
    }

    #endregion Eventos
}
