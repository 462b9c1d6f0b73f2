/*
 * Feeds navigation data into the injected view model and handles a few UI events. On navigation,
 * the query values under "DATOS", "Imagen1" and "Imagen2" are cast and stored on the view model.
 * The error icon shows an editor's help text in a popup. The loading popup cannot close while the
 * view model is busy, and the back button calls Cancelar only when it is idle.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.Otros;
using System.ComponentModel;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors;

namespace EvvoVan.Views.Otros;

public partial class FirmaCambioIRPFPage : ContentPage, IQueryAttributable
{
    private readonly FirmaCambioIRPFViewModel _viewModel;

    public FirmaCambioIRPFPage(FirmaCambioIRPFViewModel viewModel)
	{
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageFirmaCambioIRPF.PageTitle;
            BindingContext = viewModel;
            _viewModel = viewModel;
        }
        catch (Exception)
        {
        }
	}

    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (query != null)
            {
                // A missing key yields null, which the cast passes through. A value of another
                // type throws, and the catch then leaves the remaining assignments undone.
                _viewModel.Solicitud = (SolicitudVacaciones)query.GetValueOrDefault("DATOS");
                _viewModel.Imagen1 = (Documento)query.GetValueOrDefault("Imagen1");
                _viewModel.Imagen2 = (Documento)query.GetValueOrDefault("Imagen2");
            }

        }
        catch (Exception e)
        {
        }
    }

    private void ErrorIconClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender is TextEdit textEdit)
            {
                lblError.Text = textEdit.HelpText;
            }
            else if (sender is ComboBoxEdit comboBoxEdit)
            {
                lblError.Text = comboBoxEdit.HelpText;
            }
            else if (sender is DateEdit dateEdit)
            {
                lblError.Text = dateEdit.HelpText;
            }

            // The popup opens even for a sender that is none of the three editor types, keeping
            // whatever text lblError already holds.
            popUpError.IsOpen = true;
        }
        catch (Exception er)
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
        catch (Exception er)
        {
        }
    }

    private void popUpCargando_Closing(object sender, CancelEventArgs e)
    {
        try
        {
            if (_viewModel != null && _viewModel.IsBusy)
            {
                // Cancelling the closing event keeps the loading popup on screen until IsBusy
                // turns false.
                e.Cancel = true;
            }
        }
        catch (Exception ex)
        {
        }
    }

    private async void btnVolver_Clicked(object sender, EventArgs e)
    {
        try
        {
            // While another view model operation is running, the tap does nothing.
            if (_viewModel != null && !_viewModel.IsBusy)
            {
                await _viewModel.Cancelar();
            }
        }
        catch (Exception ex)
        {
        }
    }
}
